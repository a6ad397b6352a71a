/*
 * Stand-in for the LogicNP.ShellObjects Resizer component. While Enabled, a resize of the host
 * control scales the bounds of the controls inside it by the host's size against its size when the
 * resizer was enabled; a control registered with settings 0 stays as it is.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LogicNP.ShellObjects
{
    [Flags]
    public enum ControlResizeSettings { None = 0, ResizeLocation = 1, ResizeSize = 2, ResizeVisibility = 4 }

    public class ResizerSettings
    {
        public ControlResizeSettings Settings { get; set; }
    }

    public class Resizer : Component
    {
        private readonly Dictionary<Control, ControlResizeSettings> settings = new Dictionary<Control, ControlResizeSettings>();
        private readonly Dictionary<Control, Rectangle> startBounds = new Dictionary<Control, Rectangle>();
        private Control host;
        private Size startSize;
        private bool enabled;
        private bool scaling;

        public Resizer(IContainer container)
        {
            container.Add(this);
        }

        public Size DesignTimeResolution { get; set; }

        public Size HostControlStartSize { get; set; }

        public Control HostControl
        {
            get { return host; }
            set
            {
                if (host != null)
                    host.Resize -= HostResize;
                host = value;
                if (host != null)
                    host.Resize += HostResize;
            }
        }

        public void SetResizerSettings(Control control, ResizerSettings resizerSettings)
        {
            settings[control] = resizerSettings.Settings;
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                startBounds.Clear();
                if (enabled && host != null)
                {
                    startSize = host.ClientSize;
                    Record(host);
                }
            }
        }

        private void Record(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                startBounds[c] = c.Bounds;
                Record(c);
            }
        }

        private void HostResize(object sender, EventArgs e)
        {
            if (!enabled || scaling || startSize.Width <= 0 || startSize.Height <= 0)
                return;
            double x = (double)host.ClientSize.Width / startSize.Width;
            double y = (double)host.ClientSize.Height / startSize.Height;
            scaling = true;
            try
            {
                foreach (KeyValuePair<Control, Rectangle> pair in startBounds)
                {
                    ControlResizeSettings s;
                    if (settings.TryGetValue(pair.Key, out s) && s == ControlResizeSettings.None)
                        continue;
                    Rectangle r = pair.Value;
                    pair.Key.Bounds = new Rectangle((int)(r.X * x), (int)(r.Y * y), (int)(r.Width * x), (int)(r.Height * y));
                }
            }
            finally
            {
                scaling = false;
            }
        }
    }
}
