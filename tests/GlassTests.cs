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
            MainForm.FirstPress = -1;
            MainForm.CurrentButton = 0;
            MainForm.LastCharacter = " ";
            form = new MainForm(first, second);
            form.Show();
            form.Activate();
            Pump(400);
            return form;
        }

        private void Stop()
        {
            var hook = Get<gma.System.Windows.UserActivityHook>(form, "actHook");
            if (hook != null)
                hook.Stop();
            form.Close();
            form.Dispose();
            form = null;
        }

        public override void Dispose()
        {
            if (form != null)
                Stop();
            if (listener != null)
                listener.Stop();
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
        public void EveryStyleShowsEveryKeyWholeAndTheLastRowAndColumnTakeClicks()
        {
            foreach (string keyboard in new[] { "default.xml", Keyboard("edit", 1), Keyboard("panel", 2) })
            {
                Start(keyboard, keyboard == "default.xml" ? "" : "Position(100,200,600,300)");
                Tick("ApplicationTimer");
                Pump(200);
                Rectangle client = form.RectangleToScreen(form.ClientRectangle);
                foreach (GlassButton key in MainForm.btn.Where(b => b.Visible))
                    Assert.True(client.Contains(key.RectangleToScreen(key.ClientRectangle)), keyboard + " key " + key.Index);
                foreach (int index in new[] { 9, 29, 49, 69, 80, 81, 82, 88 })
                {
                    Cursor.Position = Centre(Key(index));
                    mouse_event(2, 0, 0, 0, 0);
                    mouse_event(4, 0, 0, 0, 0);
                    Assert.True(PumpUntil(() => GetStatic<int>(typeof(MainForm), "ButtonToNudge") == index), keyboard + " key " + index);
                }
                Stop();
            }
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
            Voice voice = Listen();
            Click("h");
            Click("i");
            Click("BS");
            Assert.Equal("h", EditBox.Text);
            Click("x");
            Assert.Equal("hx", EditBox.Text);
            Click("SP");
            Assert.Equal("hx;", voice.Spoken);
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
            Key(10).TextToInsert = "z"; // the key past the last column, left from a wider keyboard
            Click("CL");
            Assert.Empty(MainForm.CommButtons);
            Assert.Equal("", MainForm.LastCharacter);
        }

        private class Voice : SpeechLib.SpVoice
        {
            public string Spoken = "";

            public int Speak(string Text, SpeechLib.SpeechVoiceSpeakFlags Flags)
            {
                Spoken += Text + ";";
                return 0;
            }
        }

        private Voice Listen()
        {
            var voice = new Voice();
            Field(typeof(MainForm), "voice").SetValue(null, voice);
            return voice;
        }

        private static Point Centre(Control c)
        {
            return c.PointToScreen(new Point(c.Width / 2, c.Height / 2));
        }

        [Fact]
        public void ActionsMoveTheWindowAndActOnThePointerOutsideIt()
        {
            Start(Keyboard("pointer", 0, "20", "edge", "", "<MoveToLeftEdge><MoveToTopEdge>", "21", "PR", "", "<MousePointerRight><MousePointerDown>",
                "22", "LC", "", "<MouseLeftClick>", "23", "RC", "", "<MouseRightClick>", "24", "DC", "", "<MouseDoubleClick>",
                "25", "LD", "", "<MouseLeftDown>", "26", "LU", "", "<MouseLeftUp>", "27", "CM", "", "<Capture Mouse>", "28", "RM", "", "<Release Mouse>"));
            var x = new XEvents();
            Cursor.Position = new Point(100, 100);
            Click(21);
            Assert.Equal(new Point(107, 107), Cursor.Position);
            Click(22);
            Assert.Equal("down Left;up Left;", x.Take());
            Click(23);
            Assert.Equal("down Right;up Right;", x.Take());
            Click(24);
            Assert.Equal("down Left;up Left;down Left;up Left;", x.Take());
            Click(25);
            Click(26);
            Assert.Equal("down Left;up Left;", x.Take());

            Cursor.Position = Centre(Key(29));
            Click(22);
            Assert.Equal("", x.Take());
            x.Stop();

            Click(27);
            Cursor.Position = new Point(2, 2);
            Tick("ApplicationTimer");
            Assert.True(form.Bounds.Contains(Cursor.Position) || Cursor.Position == new Point(form.Left, form.Top));
            Click(28);
            Cursor.Position = new Point(2, 2);
            Tick("ApplicationTimer");
            Assert.Equal(new Point(2, 2), Cursor.Position);

            Click(20);
            Assert.Equal(0, form.Left);
            Assert.Equal(0, form.Top);
        }

        [Fact]
        public void ActionsChangeSpeedVolumeSpeakPlayRunAndSwitchKeyboards()
        {
            string ran = Path.Combine(Path.GetTempPath(), "glass-run-" + Guid.NewGuid());
            Start(Keyboard("actions", 1, "20", "F", "", "<Faster>", "21", "S", "", "<Slower>", "22", "L", "", "<Louder>", "23", "Q", "", "<Quieter>",
                "24", "Sp", "", "<Speak:hello there>", "25", "Run", "", "<Run:touch " + ran + ">", "26", "Go", "", "<ChooseGrid:other,5,6>",
                "27", "M1", "", "<Map1>", "28", "P", "", "<PauseScanning>", "29", "T", "", "<ToggleKeyboardandScreen>", "48", "Ba", "", "<Back>",
                "42", "Pl", "", "<Play:ding>", "43", "Pm", "", "<Play:missing>"));
            Keyboard("other", 0, "48", "Ba", "", "<Back>");
            Voice voice = Listen();
            Timer scan = Get<Timer>(form, "ScanTimer");
            Click(20);
            Assert.Equal(750, scan.Interval);
            Click(21);
            Click(21);
            Assert.Equal(1250, scan.Interval);

            int volume = MixerSpace.AudioMixerHelper.GetVolume();
            Click(22);
            Assert.Equal(volume + 5000, MixerSpace.AudioMixerHelper.GetVolume());
            Click(23);
            Click(23);
            Assert.Equal(volume - 5000, MixerSpace.AudioMixerHelper.GetVolume());

            Click(24);
            Assert.Equal("hello there;", voice.Spoken);

            Directory.CreateDirectory(Path.Combine(Dir, "Keyboards", "Sounds"));
            File.Copy(Path.Combine(Dir, "0.wav"), Path.Combine(Dir, "Keyboards", "Sounds", "ding.wav"), true);
            Click(43);
            Click(42);
            var audio = GetStatic<Microsoft.VisualBasic.Devices.Computer>(typeof(MainForm), "Computer").Audio;
            var player = Get<System.Media.SoundPlayer>(audio, "m_Player");
            Assert.EndsWith("ding.wav", ((FileStream)player.Stream).Name);
            Assert.True(PumpUntil(() => player.IsLoadCompleted));
            Click(25);
            Assert.True(PumpUntil(() => File.Exists(ran)));
            File.Delete(ran);

            Click("a");
            Click(27);
            Assert.Equal("A", EditBox.Text);

            Click(28);
            Assert.Equal(-1, GetStatic<int>(typeof(MainForm), "ScanRow"));
            Assert.False(GetStatic<bool>(typeof(MainForm), "amScanning"));
            Click(29);
            Assert.True(MainForm.MouseToScreen);
            Click(29);
            Assert.False(MainForm.MouseToScreen);

            Click(26);
            Assert.Equal("Keyboards\\other.xml", MainForm.fileName);
            Assert.Equal("q", Key(20).Text);
            Assert.Equal(new Point(6, 5), form.Location);
            Click(48);
            Assert.Equal("Keyboards\\actions.xml", MainForm.fileName);
            Assert.Equal("F", Key(20).Text);
        }

        [Fact]
        public void PredictionFillsKeysTypesTheRestLearnsAndSavesOnClosing()
        {
            string file = Path.GetTempFileName();
            File.Copy(Path.Combine(Dir, "prediction.txt"), file, true);
            Settings.Default.PredictionFileName = file;
            Start(Keyboard("edit", 1));
            Click("t");
            Click("h");
            Assert.Equal(new[] { "the", "that", "this", "there", "they" }, Enumerable.Range(0, 5).Select(i => Key(i).Text).ToArray());
            Click(0);
            Assert.Equal("the ", EditBox.Text);
            Assert.Equal("day", Key(0).Text);
            Assert.Equal("time", Key(1).Text);

            Click("t");
            Assert.Equal("to", Key(1).Text);
            Click("More");
            Assert.Equal(new[] { "they", "then", "them", "think", "thank" }, Enumerable.Range(0, 5).Select(i => Key(i).Text).ToArray());
            Click("Back");
            Click("z");
            Click("o");
            Click("o");
            Click("Space");
            Assert.Equal("the zoo ", EditBox.Text);
            form.Close();
            string saved = File.ReadAllText(file);
            File.Delete(file);
            Assert.Contains("zoo 2\n", saved);
            Assert.Contains("the zoo 1\n", saved);
        }

        [Fact]
        public void HoverSpeaksTheKeyAndClicksItWhenSet()
        {
            Settings.Default.MouseOption = 1;
            Settings.Default.HoverTime = 1;
            Start(Keyboard("edit", 1));
            Voice voice = Listen();

            // Mono tracks the pointer's entering and resting on a control for the first thread that
            // used the display, and the tests run on several threads: the test raises both events
            // as the pointer arriving and resting on the key would.
            Call(Key(25), "OnMouseEnter", EventArgs.Empty);
            Assert.True(PumpUntil(() => MainForm.LastCharacter == "y"));
            form.btn_MouseHover(Key(25), EventArgs.Empty);
            Assert.EndsWith("y;", voice.Spoken);
            Assert.Equal(25, MainForm.HoverMouse);
        }

        private static void Press(byte vk)
        {
            keybd_event(vk, 0, 0, 0);
            keybd_event(vk, 0, 2, 0);
            Pump(150);
        }

        private static Color[] Borders(params int[] keys)
        {
            return keys.Select(k => Key(k).OuterBorderColor).ToArray();
        }

        private static Color[] Red(int count)
        {
            return Enumerable.Repeat(Color.Red, count).ToArray();
        }

        [Fact]
        public void TwoKeySwitchesScanRowsThenColumnsAndPickTheKey()
        {
            Settings.Default.InputMethod = 2;
            Settings.Default.ScanningOption = 2;
            Settings.Default.ScanningOptionSwitches = 1;
            Start();
            Press(0x31);
            Assert.Equal(Red(10), Borders(0, 1, 2, 3, 4, 5, 6, 7, 8, 9));
            Press(0x31);
            Assert.Equal(Red(2), Borders(20, 29));
            Assert.Equal(Color.Transparent, Key(0).OuterBorderColor);
            Press(0x32);
            Assert.Equal(Color.Red, Key(20).OuterBorderColor);
            Assert.Equal(Color.Transparent, Key(21).OuterBorderColor);
            Press(0x31);
            Assert.Equal(Color.Red, Key(21).OuterBorderColor);
            Press(0x32);
            Assert.Equal("w", MainForm.LastCharacter);
        }

        [Fact]
        public void ATimedSwitchScansColumnsThenRowsAndTheMouseButtonPicks()
        {
            Settings.Default.InputMethod = 2;
            Settings.Default.ScanningOption = 0;
            Settings.Default.ScanningOptionSpeed = 1;
            Settings.Default.RowsThenColumns = 1;
            Settings.Default.HighlightStyle = 1;
            Start();
            Assert.True(PumpUntil(() => !Key(0).Invert && !Key(20).Invert));
            Assert.True(Key(1).Invert);
            var x = new XEvents();
            Cursor.Position = new Point(5, 5);
            Assert.True(PumpUntil(() => !Key(1).Invert));
            mouse_event(2, 0, 0, 0, 0);
            Pump(100);
            mouse_event(4, 0, 0, 0, 0);
            Pump(100);
            Assert.Equal(1, MainForm.FirstPress);
            Assert.True(PumpUntil(() => !Key(21).Invert || !Key(41).Invert));
            x.Stop();
        }

        [Fact]
        public void PickingPauseScanningStopsTheScanUntilTheNextSwitchPress()
        {
            Settings.Default.InputMethod = 2;
            Settings.Default.ScanningOption = 2;
            Settings.Default.ScanningOptionSwitches = 0;
            Settings.Default.ScanningOptionSpeed = 1;
            Start(Keyboard("pause", 0, "0", "Pause", "", "<PauseScanning>"));
            Assert.True(PumpUntil(() => Key(0).OuterBorderColor == Color.Red && Key(1).OuterBorderColor == Color.Red));
            form.Switch2();
            Assert.True(PumpUntil(() => Key(0).OuterBorderColor == Color.Red && Key(1).OuterBorderColor != Color.Red));
            form.Switch2();
            Pump(1000);
            Assert.DoesNotContain(MainForm.btn, b => b.Visible && b.OuterBorderColor == Color.Red);
            form.Switch2();
            Assert.Equal(Red(2), Borders(0, 9));
            Assert.True(PumpUntil(() => Key(20).OuterBorderColor == Color.Red));
        }

        [Fact]
        public void TheHighlightBarShowsTheScannedRow()
        {
            Settings.Default.InputMethod = 2;
            Settings.Default.ScanningOption = 2;
            Settings.Default.ScanningOptionSwitches = 1;
            Settings.Default.HighlightStyle = 2;
            Start();
            form.Switch1();
            form.Switch1();
            Label bar = Get<Label>(form, "HighlightBar");
            Assert.True(bar.Visible);
            Assert.Equal(Key(0).Bottom + 1, bar.Top);
        }

        private static void Joystick(string file, int x, int y, int pov, params int[] buttons)
        {
            File.WriteAllText(file, x + " " + y + " " + pov + " " + string.Join(" ", buttons));
        }

        [Fact]
        public void JoystickButtonsScan()
        {
            string file = Device("STUB_JOYSTICK");
            Joystick(file, 32767, 32767, -1, 0, 0);
            Settings.Default.InputMethod = 2;
            Settings.Default.ScanningOption = 1;
            Settings.Default.ScanningOptionSwitches = 1;
            Start();
            Joystick(file, 32767, 32767, -1, 0, 1);
            Assert.True(PumpUntil(() => Key(0).OuterBorderColor == Color.Red));
            Joystick(file, 32767, 32767, -1, 0, 0);
            Pump(200);
            Joystick(file, 32767, 32767, -1, 1, 0);
            Assert.True(PumpUntil(() => MainForm.FirstPress == 1));
        }

        [Fact]
        public void ArrowKeysMoveTheHighlightAndTheKeypadPicksInThirds()
        {
            Settings.Default.InputMethod = 3;
            Start(Keyboard("keys", 0, "28", "Tog", "", "<ToggleKeyboardandScreen>", "29", "Scr", "", "<MapInputToScreen>"));
            MainForm.CurrentButton = 0;
            Press(0x28);
            Press(0x27);
            Press(0x27);
            Assert.Equal(22, MainForm.CurrentButton);
            Assert.Equal(Color.Red, Key(22).OuterBorderColor);
            Press(0x25);
            Assert.Equal(21, MainForm.CurrentButton);
            Assert.Equal(Color.Transparent, Key(22).OuterBorderColor);
            form.MyKeyDown(null, new KeyEventArgs(Keys.Return));
            Assert.Equal("w", MainForm.LastCharacter);

            SettingsClass.KeyboardOption = 2;
            Press(0x67);
            Assert.Equal(0, MainForm.FirstPress);
            Assert.Equal(Red(4), Borders(0, 2, 40, 42));
            Press(0x61);
            Assert.Equal("a", MainForm.LastCharacter);

            // Mapped to the screen, keypad 0 clicks at the pointer.
            Click(29);
            var target = new Target(new Rectangle(800, 100, 200, 200));
            Cursor.Position = new Point(900, 200);
            Press(0x60);
            Assert.True(PumpUntil(() => target.Presses == 1));
            // Toggled back to the keyboard, the keypad picks keys again.
            Click(28);
            Press(0x67);
            Assert.Equal(0, MainForm.FirstPress);
        }

        [Fact]
        public void TheJoystickPointsAtKeysMovesACursorAndThePointer()
        {
            string file = Device("STUB_JOYSTICK");
            Joystick(file, 36044, 19660, -1, 0);
            Settings.Default.InputMethod = 4;
            Start();
            Assert.True(PumpUntil(() => MainForm.CurrentButton == 25));
            Assert.Equal(Color.Red, Key(25).OuterBorderColor);
            Joystick(file, 36044, 19660, -1, 1);
            Assert.True(PumpUntil(() => MainForm.LastCharacter == "y"));

            SettingsClass.JoystickOption = 1;
            Joystick(file, 32767, 32767, -1, 0);
            Pump(200);
            Joystick(file, 60000, 32767, -1, 0);
            Assert.True(PumpUntil(() => MainForm.CurrentButton == 26));
            Joystick(file, 32767, 32767, 18000, 0);
            Assert.True(PumpUntil(() => MainForm.CurrentButton == 46));

            MainForm.MouseToScreen = true;
            Cursor.Position = new Point(300, 300);
            Joystick(file, 32767 + 12000, 32767, -1, 0);
            Assert.True(PumpUntil(() => Cursor.Position.X >= 330));
            Assert.Equal(300, Cursor.Position.Y);
        }

        [Fact]
        public void TheMouseWheelScansAndTheMiddleButtonPicks()
        {
            Settings.Default.InputMethod = 5;
            Start(Keyboard("wheel", 0, "0", "Scr", "", "<MapInputToScreen>", "1", "Kbd", "", "<MapInputToKeyboard>"));
            new Target(new Rectangle(0, 0, 100, 100)); // openbox takes the wheel and middle button on its root window
            Cursor.Position = new Point(5, 5);
            System.Diagnostics.Process.Start("xdotool", "click 5").WaitForExit();
            Assert.True(PumpUntil(() => Key(0).OuterBorderColor == Color.Red));
            System.Diagnostics.Process.Start("xdotool", "click 5").WaitForExit();
            Assert.True(PumpUntil(() => Key(20).OuterBorderColor == Color.Red));
            System.Diagnostics.Process.Start("xdotool", "click 4").WaitForExit();
            Assert.True(PumpUntil(() => Key(0).OuterBorderColor == Color.Red));
            System.Diagnostics.Process.Start("xdotool", "click 2").WaitForExit();
            Assert.True(PumpUntil(() => MainForm.FirstPress == 1));

            // Picked, <MapInputToScreen> leaves the wheel to the screen until <MapInputToKeyboard> is clicked.
            System.Diagnostics.Process.Start("xdotool", "click 2").WaitForExit();
            Assert.True(PumpUntil(() => MainForm.MouseToScreen));
            System.Diagnostics.Process.Start("xdotool", "click 5").WaitForExit();
            Pump(400);
            Assert.Equal(Color.Transparent, Key(20).OuterBorderColor);
            Cursor.Position = Centre(Key(1));
            mouse_event(2, 0, 0, 0, 0);
            mouse_event(4, 0, 0, 0, 0);
            Assert.True(PumpUntil(() => !MainForm.MouseToScreen));
            System.Diagnostics.Process.Start("xdotool", "click 5").WaitForExit();
            Assert.True(PumpUntil(() => Key(20).OuterBorderColor == Color.Red));
        }

        /// <summary>Drives the Touchpad window through the stand-in for the touchpad's driver program.</summary>
        private static void Pad(string command)
        {
            System.Diagnostics.Process.Start(Path.Combine(Dir, "touchpad"), command).WaitForExit();
            Pump(400);
        }

        [Fact]
        public void TouchingAndSwipingTheTouchpadWindowSetNineDownAndNineUp()
        {
            Settings.Default.InputMethod = 1;
            Settings.Default.TouchPadOption = 1;
            Cursor.Position = new Point(1000, 700);
            Start();
            OSKA.Touchpad pad = GetStatic<OSKA.Touchpad>(typeof(MainForm), "tp");
            Assert.True(pad.Visible);
            Pad("move 700 200");
            Assert.Equal(3, pad.NineDown);
            Pad("move 690 650");
            Pad("release");
            Assert.Equal(8, pad.NineUp);
            Pad("move 100 900");
            Assert.Equal(7, pad.NineDown);
            Pad("move 100 880");
            Pad("release");
            Assert.Equal(5, pad.NineUp);

            SettingsClass.TouchPadOptionTap = 1;
            Pad("move 600 880");
            Assert.Equal(6, pad.NineUp);
            Pad("release");
            Pad("move 600 100");
            Assert.Equal(2, pad.NineDown);
        }

        [Fact]
        public void TouchesAndPadButtonsAreTheScanningSwitches()
        {
            Settings.Default.InputMethod = 2;
            Settings.Default.ScanningOption = 4;
            Settings.Default.ScanningOptionSwitches = 1;
            Cursor.Position = new Point(1000, 700);
            Start();
            Pad("move 200 500");
            Pad("release");
            Assert.Equal(Red(2), Borders(0, 9));
            Assert.Equal(Color.Transparent, Key(20).OuterBorderColor);
            Pad("move 300 400");
            Pad("release");
            Assert.Equal(Red(2), Borders(20, 29));
            Pad("move 800 500");
            Pad("release");
            Assert.Equal(1, MainForm.FirstPress);
            Stop();
            GetStatic<Form>(typeof(MainForm), "tp").Dispose();

            Settings.Default.ScanningOptionSwitches = 0;
            Settings.Default.ScanningOptionSpeed = 20;
            Start();
            Pad("press 1");
            Pad("release");
            Assert.Equal(Red(2), Borders(0, 9));
            Pad("press 1");
            Pad("release");
            Assert.Equal(Red(2), Borders(20, 29));
            Pad("press 2");
            Pad("release");
            Assert.Equal(1, MainForm.FirstPress);
        }

        private static void Touch(string file, int x, int y, int z)
        {
            File.WriteAllText(file, x + " " + y + " " + z);
            Pump(150);
        }

        [Fact]
        public void TheCirqueTouchpadHighlightsAndClicksKeysOrMovesThePointer()
        {
            string file = Device("STUB_TOUCHPAD");
            File.WriteAllText(file, "0 0 0");
            Settings.Default.InputMethod = 1;
            Start();
            Touch(file, 979, 504, 40);
            Assert.Equal(25, MainForm.CurrentButton);
            Assert.Equal(Color.Red, Key(25).OuterBorderColor);
            Touch(file, 979, 504, 0);
            Assert.Equal("y", MainForm.LastCharacter);

            SettingsClass.TouchPadOption = 2;
            Cursor.Position = new Point(300, 300);
            Touch(file, 500, 500, 40);
            Touch(file, 800, 500, 40);
            Assert.True(PumpUntil(() => Cursor.Position.X > 310));
            Touch(file, 800, 500, 0);
            var x = new XEvents();
            Touch(file, 800, 800, 40);
            Touch(file, 800, 800, 0);
            Assert.Equal("down Left;up Left;", x.Take());
            x.Stop();

            SettingsClass.InputMethod = 2;
            SettingsClass.ScanningOption = 5;
            SettingsClass.ScanningOptionSwitches = 1;
            Touch(file, 100, 500, 40);
            Assert.Equal(1, MainForm.FirstPress);
        }

        [Fact]
        public void KeyDownAndKeyUpKeysTypeKeyCodesWithTheShiftLatch()
        {
            Start(Keyboard("codes", 0, "20", "A", "<KeyDown:65><KeyUp:65>", ""));
            var x = new XEvents();
            Click(20);
            Assert.Equal("key A;", x.Take());
            Click("Shift");
            Click(20);
            Assert.Equal("key LShiftKey;key A;", x.Take());
            Assert.Equal(0, GetStatic<int>(typeof(MainForm), "Shift_State"));
            x.Stop();
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr window, int index);

        private static readonly System.Collections.Generic.List<TcpClient> Peers = new System.Collections.Generic.List<TcpClient>();

        private static string Read(NetworkStream stream)
        {
            Assert.True(PumpUntil(() => stream.DataAvailable));
            Pump(100);
            var buffer = new byte[4096];
            return Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
        }

        private static void Send(NetworkStream stream, string command)
        {
            byte[] data = Encoding.ASCII.GetBytes("[" + command + "]");
            stream.Write(data, 0, data.Length);
            Pump(200);
        }

        private TcpListener listener;

        /// <summary>Starts the keyboard with tcp.txt pointing it at a server on this machine, and returns its connection.</summary>
        private NetworkStream Connect(string keyboard = "")
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string tcp = Path.Combine(Dir, "tcp.txt");
            File.WriteAllText(tcp, "<TCP><IP>127.0.0.1</IP><Port>" + ((IPEndPoint)listener.LocalEndpoint).Port + "</Port></TCP>");
            try
            {
                Start(keyboard);
            }
            finally
            {
                File.Delete(tcp);
            }
            TcpClient peer = listener.AcceptTcpClient();
            Peers.Add(peer);
            return peer.GetStream();
        }

        [Fact]
        public void ATcpClientOnThisMachineRunsCommandsAndGetsReplies()
        {
            NetworkStream stream = Connect(Keyboard("remote", 1, "20", "TC", "", "<TCPCommand:hello>", "21", "SM", "", "<SendTCPMessage:say>"));
            Send(stream, "play:missing.wav");
            Send(stream, "title:Remote");
            Assert.True(PumpUntil(() => form.Text == "remote"));
            Send(stream, "getkeyboardname");
            Assert.Equal("KEYBOARDNAME:Keyboards\\remote.xml", Read(stream));
            Send(stream, "press:1,2");
            Assert.Equal("COMMAND:2,1,s,", Read(stream));
            Click(20);
            Assert.Equal("COMMAND:1,0,,<TCPCommand:hello>hello", Read(stream));
            Click(21);
            Assert.EndsWith("say:s", Read(stream));

            string ran = Path.Combine(Path.GetTempPath(), "glass-run-" + Guid.NewGuid());
            Send(stream, "runprogram:touch," + ran);
            Assert.True(PumpUntil(() => File.Exists(ran)));
            File.Delete(ran);
            string script = ran + ".sh";
            File.WriteAllText(script, "#!/bin/sh\ntouch " + ran + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            Send(stream, "runprogram:" + script);
            Assert.True(PumpUntil(() => File.Exists(ran)));
            File.Delete(ran);
            File.Delete(script);

            Label vep = Get<Label>(form, "VEP0");
            Send(stream, "vepstart");
            Assert.True(PumpUntil(() => vep.Visible));
            Assert.True(PumpUntil(() => !vep.Visible));
            Send(stream, "vepstop");
            bool shown = vep.Visible;
            Pump(300);
            Assert.Equal(shown, vep.Visible);

            Send(stream, "loadkeyboard:default.xml");
            Assert.StartsWith("KEYBOARDLOADED:Keyboards\\default.xml,", Read(stream));
            Assert.Equal("q", Key(20).Text);

            // The server closing the connection ends the reading.
            stream.Close();
            Assert.True(PumpUntil(() => !Get<System.ComponentModel.BackgroundWorker>(form, "backgroundWorker").IsBusy));
        }

        [Fact]
        public void WithoutAJoystickTcpInputGoesOnAndAStickPluggedInLaterScans()
        {
            string file = Device("STUB_JOYSTICK");
            File.Delete(file);
            Settings.Default.InputMethod = 2;
            Settings.Default.ScanningOption = 1;
            Settings.Default.ScanningOptionSwitches = 1;
            NetworkStream stream = Connect();
            Send(stream, "title:alone");
            Assert.True(PumpUntil(() => form.Text == "alone"));

            for (int i = 0; i < 2; i++)
            {
                Joystick(file, 32767, 32767, -1, 0, 0);
                Pump(200);
                Joystick(file, 32767, 32767, -1, 0, 1);
                Assert.True(PumpUntil(() => Key(20 * i).OuterBorderColor == Color.Red));
                File.Delete(file);
                Pump(200);
            }
            Send(stream, "title:again");
            Assert.True(PumpUntil(() => form.Text == "again"));
        }

        [Fact]
        public void CrosshairsFollowThePointer()
        {
            Settings.Default.ShowCrossHairs = 1;
            Start();
            Form across = GetStatic<Form>(typeof(MainForm), "CrossH");
            Form down = GetStatic<Form>(typeof(MainForm), "CrossV");
            Assert.True(across.Visible && down.Visible);
            Cursor.Position = new Point(300, 200);
            Assert.True(PumpUntil(() => down.Left == 298 && across.Top == 198));
            Cursor.Position = new Point(350, 260);
            Assert.True(PumpUntil(() => down.Left == 348 && across.Top == 258));
            Assert.Equal(1, down.Width);
            Assert.Equal(1, across.Height);
            foreach (Form line in new[] { across, down })
                Assert.Equal(0x08000020, GetWindowLong(line.Handle, -20) & 0x08000020); // no-activate, transparent

            Cursor.Position = Centre(Key(25));
            Pump(200);
            mouse_event(2, 0, 0, 0, 0);
            mouse_event(4, 0, 0, 0, 0);
            Assert.True(PumpUntil(() => MainForm.LastCharacter == "y"));
        }

        [Fact]
        public void EditKeyChangesAnEditableKeyAndSavesTheKeyboard()
        {
            Start(Keyboard("editable", 0));
            ToolStripMenuItem edit = Get<ToolStripMenuItem>(form, "editkeyToolStripMenuItem");
            MainForm.HoverMouse = -1;
            edit.PerformClick();
            Assert.Empty(Application.OpenForms.Cast<Form>().OfType<frmEdit>().Where(f => f.Visible));
            MainForm.HoverMouse = 0;
            Call(form, "contextMenuStrip2_Opening", null, new System.ComponentModel.CancelEventArgs());
            Assert.False(edit.Available);
            MainForm.HoverMouse = 20;
            Call(form, "contextMenuStrip2_Opening", null, new System.ComponentModel.CancelEventArgs());
            Assert.True(edit.Available);

            var driver = new Timer { Interval = 300 };
            driver.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().OfType<frmEdit>().FirstOrDefault();
                if (dialog == null)
                    return;
                driver.Stop();
                TextBox[] boxes = dialog.Controls.OfType<TextBox>().ToArray();
                Assert.Equal("q", boxes[0].Text);
                boxes[0].Text = "k";
                boxes[1].Text = "k";
                boxes[2].Text = "<Speak:queue>";
                boxes[3].Text = "queue";
                ((Button)dialog.AcceptButton).PerformClick();
            };
            driver.Start();
            edit.PerformClick();
            driver.Dispose();

            Assert.Equal("k", Key(20).Text);
            Assert.Equal("<Speak:queue>", Key(20).Actions);
            var saved = new XmlDocument();
            saved.Load(Path.Combine(Dir, "Keyboards", "editable.xml"));
            XmlNode key = saved.DocumentElement.SelectSingleNode("Button[Index=\"20\"]");
            Assert.Equal("k", key.SelectSingleNode("TextToInsert").InnerText);
            Assert.Equal("queue", key.SelectSingleNode("HoverSpeech").InnerText);

            Click("Shift");
            Assert.Equal("K", Key(20).Text);
            Click("Shift");
            Click("Shift");
            Assert.Equal("k", Key(20).Text);
            Assert.Equal("k", Key(20).TextToInsert);
            form.OpenMRUFile("editable.xml");
            Pump(200);
            Assert.Equal("k", Key(20).Text);
        }

        [Fact]
        public void ResizingScalesTheKeysAndTheScaleStaysForTheNextKeyboard()
        {
            Start();
            int key = Key(20).Width;
            int width = form.Width;
            form.Width = width * 3 / 2;
            Pump(200);
            Assert.InRange(Key(20).Width, key * 14 / 10, key * 16 / 10);
            Assert.InRange(Settings.Default.XScaling, 1.4, 1.6);
            form.OpenMRUFile(Keyboard("next", 0));
            Pump(200);
            Assert.InRange(form.Width, width * 14 / 10, width * 16 / 10);
        }
    }
}
