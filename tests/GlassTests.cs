using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using Glass;
using Settings = OSKA.Properties.Settings;
using Timer = System.Windows.Forms.Timer;

namespace Tests
{
    public class GlassTests : Ui
    {
        private MainForm form;

        private static string Dir { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        /// <summary>Starts the keyboard as Program does, with the static state of an earlier start cleared.</summary>
        private MainForm Start(string first = "", string second = "")
        {
            SettingsClass.StartupFileName = "";
            foreach (string name in new[] { "Shift_State", "Ctrl_State", "Alt_State", "CAPS_State", "KeyboardStyle" })
                Field(typeof(MainForm), name).SetValue(null, 0);
            MainForm.ThreeByThreeGrid = false;
            MainForm.MouseToScreen = false;
            MainForm.MouseCaptured = false;
            form = new MainForm(first, second);
            form.Show();
            form.Activate();
            Pump(400);
            return form;
        }

        public override void Dispose()
        {
            if (form != null)
            {
                var hook = Get<gma.System.Windows.UserActivityHook>(form, "actHook");
                if (hook != null)
                    hook.Stop();
                form.Close();
                form.Dispose();
            }
            Settings.Default.Reload();
            base.Dispose();
        }

        /// <summary>Writes Keyboards/name.xml: the shipped keyboard with its style and some keys changed.</summary>
        private static string Keyboard(string name, int style, params string[] keys)
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(Dir, "Keyboards", "default.xml"));
            doc.DocumentElement.SelectSingleNode("KeyboardStyle").InnerText = style.ToString();
            for (int i = 0; i < keys.Length; i += 4)
            {
                XmlNode key = doc.DocumentElement.SelectSingleNode("Button[Index=\"" + keys[i] + "\"]");
                key.SelectSingleNode("Text").InnerText = keys[i + 1];
                key.SelectSingleNode("TextToInsert").InnerText = keys[i + 2];
                key.SelectSingleNode("Actions").InnerText = keys[i + 3];
            }
            doc.Save(Path.Combine(Dir, "Keyboards", name + ".xml"));
            File.Copy(Path.Combine(Dir, "Keyboards", "default.map"), Path.Combine(Dir, "Keyboards", name + ".map"), true);
            return name + ".xml";
        }

        private static GlassButton Key(int index) { return MainForm.btn[index]; }

        private void Click(int index)
        {
            Call(form, "ClickButton", index);
            Pump(150);
        }

        private void Click(string caption)
        {
            Click(Array.FindIndex(MainForm.btn, b => b.Visible && b.Text == caption));
        }

        private RichTextBox EditBox { get { return Get<RichTextBox>(form, "textBoxCommInput"); } }

        private void Tick(string timer)
        {
            Call(form, timer + "_Tick", null, EventArgs.Empty);
        }

        [Fact]
        public void StartShowsTheShippedKeyboardWithWideAndTallKeysActingAsOne()
        {
            Start();
            Assert.True(form.Visible);
            Assert.Equal("q", Key(20).Text);
            Assert.True(Key(20).Visible);
            Assert.Equal(2 * Key(0).Width, Key(5).Width);
            Assert.Equal(2 * Key(49).Height, Key(69).Height);
            Assert.Equal("Enter", Key(89).Text);
            Assert.Equal("More", Key(6).Text);

            Click(89);
            Assert.Equal(69, MainForm.CurrentButton);
            Click(6);
            Assert.Equal(5, MainForm.CurrentButton);
        }

        [Fact]
        public void AKeyboardAndPositionOnTheCommandLineLoadAndPlaceIt()
        {
            Start(Keyboard("other", 0, "20", "Q1", "q", ""), "Position(10,20,500,300)");
            Assert.Equal("Keyboards\\other.xml", MainForm.fileName);
            Assert.Equal("Q1", Key(20).Text);
            Tick("ApplicationTimer");
            Assert.Equal(new Size(500, 300), form.Size);
            Assert.Equal(new Point(10, 20), form.Location);
        }

        [Fact]
        public void KeysTypeIntoTheEditBoxWithShiftLatchingAndTheShiftTable()
        {
            Start(Keyboard("edit", 1, "41", "n", "<Nudge:200>n", ""));
            Assert.True(EditBox.Visible);
            Click("h");
            Click("i");
            Click(",");
            Assert.Equal("hi,", EditBox.Text);

            Click("Shift");
            Assert.Equal("Q", Key(20).Text);
            Assert.Equal(";", Key(80).Text);
            Assert.Equal(Color.IndianRed, Key(60).OuterBorderColor);
            Click(20);
            Assert.Equal("hi,Q", EditBox.Text);
            Assert.Equal("q", Key(20).Text);
            Assert.Equal(Color.Transparent, Key(60).OuterBorderColor);

            Click("Shift");
            Click(80);
            Assert.Equal("hi,Q;", EditBox.Text);
            Click("Shift");
            Click("Shift");
            Click(20);
            Click(20);
            Assert.Equal(Color.Maroon, Key(60).OuterBorderColor);
            Click("Shift");
            Click(20);
            Assert.Equal("hi,Q;QQq", EditBox.Text);

            Click(41);
            Pump(500);
            Get<Timer>(form, "NudgeTimer").Enabled = false;
            Assert.Matches("^hi,Q;QQqnnn+$", EditBox.Text);
        }

        [Fact]
        public void TheEditBoxStyleClearsBacksAndSpeaksTheMessage()
        {
            Start(Keyboard("edit", 1, "7", "BS", "", "<Message BackSpace>", "8", "CL", "", "<Message Clear>", "88", "SP", "", "<Message Speak>"));
            Click("h");
            Click("i");
            Click("BS");
            Assert.Equal("h", EditBox.Text);
            Click("SP");
            Click("CL");
            Assert.Equal("", EditBox.Text);
        }

        [Fact]
        public void TheMessagePanelCollectsKeysAndBacksAndClears()
        {
            Start(Keyboard("panel", 2, "7", "BS", "", "<Message BackSpace>", "8", "CL", "", "<Message Clear>"));
            Assert.True(Get<Panel>(form, "panelCommInput").Visible);
            Click("h");
            Click("i");
            Assert.Equal(new[] { "h", "i" }, MainForm.CommButtons.Select(b => b.Text).ToArray());
            Assert.Equal("i", MainForm.btnCommsDisplay[1].Text);
            Assert.True(MainForm.btnCommsDisplay[1].Visible);
            Click("BS");
            Assert.Equal(new[] { "h" }, MainForm.CommButtons.Select(b => b.Text).ToArray());
            Assert.False(MainForm.btnCommsDisplay[1].Visible);
            Click("CL");
            Assert.Empty(MainForm.CommButtons);
        }
    }
}
