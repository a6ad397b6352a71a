/*
 * A key of the keyboard: a Button that carries what the key does (TextToInsert, Actions, HoverSpeech,
 * Modifiers), how it spans the grid (DoubleWidth, DoubleHeight) and how it looks. It paints itself:
 * the body in BackColor with ShineColor over its upper half (GlowColor while the pointer is on it),
 * the inner border, and a thick outer border in OuterBorderColor, which is how a highlighted, clicked
 * or latched key shows. Invert false shows the key inverted (highlight style 1).
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Glass
{
    public class GlassButton : Button
    {
        private Color glowColor = Color.White;
        private Color shineColor = Color.White;
        private Color innerBorderColor = Color.Black;
        private Color outerBorderColor = Color.Transparent;
        private bool invert = true;
        private bool opaque;
        private int imageSize;
        private bool hovered;

        public GlassButton()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            // A key never takes the focus, so the keys it sends go where the user is typing.
            SetStyle(ControlStyles.Selectable, false);
            TextToInsert = "";
            Actions = "";
            HoverSpeech = "";
        }

        public int Index { get; set; }
        public string TextToInsert { get; set; }
        public string Actions { get; set; }
        public string HoverSpeech { get; set; }
        public int Modifiers { get; set; }
        public bool DoubleWidth { get; set; }
        public bool DoubleHeight { get; set; }
        public bool UserEditable { get; set; }

        public bool Opaque { get { return opaque; } set { opaque = value; Invalidate(); } }
        public bool Invert { get { return invert; } set { invert = value; Invalidate(); } }

        /// <summary>0 draws the image at its own size; anything else fits it to the key.</summary>
        public int ImageSize { get { return imageSize; } set { imageSize = value; Invalidate(); } }

        public Color GlowColor { get { return glowColor; } set { glowColor = value; Invalidate(); } }
        public Color ShineColor { get { return shineColor; } set { shineColor = value; Invalidate(); } }
        public Color InnerBorderColor { get { return innerBorderColor; } set { innerBorderColor = value; Invalidate(); } }
        public Color OuterBorderColor { get { return outerBorderColor; } set { outerBorderColor = value; Invalidate(); } }

        protected override void OnMouseEnter(EventArgs e)
        {
            hovered = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hovered = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle body = ClientRectangle;
            Color back = hovered ? GlowColor : BackColor;
            Color shine = ShineColor;
            Color fore = ForeColor;
            if (!Invert)
            {
                back = Inverse(back);
                shine = Inverse(shine);
                fore = Inverse(fore);
            }
            using (var brush = new SolidBrush(back))
                g.FillRectangle(brush, body);
            Rectangle upper = new Rectangle(body.X, body.Y, body.Width, Math.Max(1, body.Height / 2));
            using (var brush = new LinearGradientBrush(upper, Color.FromArgb(Opaque ? 160 : 100, shine), Color.FromArgb(0, shine), LinearGradientMode.Vertical))
                g.FillRectangle(brush, upper);
            if (Image != null)
            {
                Rectangle place = ImageSize == 0 ? Align(Image.Size, body, ImageAlign) : Fit(Image.Size, body);
                g.DrawImage(Image, place);
            }
            TextRenderer.DrawText(g, Text, Font, body, fore, Flags(TextAlign));
            using (var pen = new Pen(InnerBorderColor))
                g.DrawRectangle(pen, 0, 0, body.Width - 1, body.Height - 1);
            if (OuterBorderColor.A > 0)
            {
                using (var pen = new Pen(OuterBorderColor, 3))
                    g.DrawRectangle(pen, 1, 1, body.Width - 3, body.Height - 3);
            }
        }

        private static Color Inverse(Color c)
        {
            return Color.FromArgb(c.A, 255 - c.R, 255 - c.G, 255 - c.B);
        }

        private static Rectangle Fit(Size image, Rectangle area)
        {
            double scale = Math.Min((double)area.Width / image.Width, (double)area.Height / image.Height);
            return Align(new Size((int)(image.Width * scale), (int)(image.Height * scale)), area, ContentAlignment.MiddleCenter);
        }

        private static Rectangle Align(Size size, Rectangle area, ContentAlignment alignment)
        {
            int x = area.X, y = area.Y;
            if ((alignment & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
                x += (area.Width - size.Width) / 2;
            else if ((alignment & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
                x += area.Width - size.Width;
            if ((alignment & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
                y += (area.Height - size.Height) / 2;
            else if ((alignment & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
                y += area.Height - size.Height;
            return new Rectangle(new Point(x, y), size);
        }

        private static TextFormatFlags Flags(ContentAlignment alignment)
        {
            TextFormatFlags flags = TextFormatFlags.WordBreak;
            if ((alignment & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
                flags |= TextFormatFlags.HorizontalCenter;
            else if ((alignment & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
                flags |= TextFormatFlags.Right;
            if ((alignment & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
                flags |= TextFormatFlags.VerticalCenter;
            else if ((alignment & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
                flags |= TextFormatFlags.Bottom;
            return flags;
        }
    }
}
