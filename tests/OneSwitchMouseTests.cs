/*
 * Drives MainForm through its public switch entry points and, with the reflection helpers of Ui,
 * through its private fields, timers and tick handlers. The tests check switch states and
 * directions, pointer travel, clicks seen by a global hook, saved settings, device polling and
 * translations. Each test starts the form with Start, which waits until the form has hidden
 * itself. Dispose closes the form, disposes its components container so its timers stop, and
 * resets the saved settings. Several tests set SwitchState directly, so that a single SwitchUp
 * runs one action without waiting for the hold timer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Xunit;
using OneSwitchMouse;
using Settings = OneSwitchMouse.Properties.Settings;
using State = OneSwitchMouse.MainForm.OneSwitchStates;
using Direction = OneSwitchMouse.MainForm.OneSwitchDirection;

namespace Tests
{
    public class OneSwitchMouseTests : Ui
    {
        /// <summary>
        /// The form under test; it stays null until Start runs, and Dispose only stops it when it
        /// is set.
        /// </summary>
        private MainForm form;

        /// <summary>MainForm keeps its timers in components, which only the process's end stops.</summary>
        private void Stop()
        {
            form.Close();
            // The container is private to MainForm, so it is fetched by reflection.
            Get<System.ComponentModel.IContainer>(form, "components").Dispose();
            form.Dispose();
        }

        /// <summary>Shows and activates the form, as Application.Run does in Main.</summary>
        private MainForm Start()
        {
            form = new MainForm();
            form.Show();
            form.Activate();
            // MainForm hides itself once shown; Start fails the test if that does not happen
            // within the default three seconds of pumping.
            Assert.True(PumpUntil(() => !form.Visible));
            return form;
        }

        public override void Dispose()
        {
            if (form != null)
                Stop();
            // Reset puts the settings back to their defaults, so a value such as the speed of 17
            // written by one test does not carry into the next.
            Settings.Default.Reset();
            base.Dispose();
        }

        /// <summary>
        /// These read MainForm fields by name; if a name changes there, Ui.Field throws
        /// MissingFieldException.
        /// </summary>
        private State SwitchState { get { return Get<State>(form, "SwitchState"); } }
        private Direction SwitchDirection { get { return Get<Direction>(form, "SwitchDirection"); } }
        /// <summary>
        /// sf is a static field, so the status form is read from the type rather than from the
        /// instance.
        /// </summary>
        private Form Status { get { return GetStatic<Form>(typeof(MainForm), "sf"); } }
        private T Control<T>(string name) { return Get<T>(form, name); }

        private void Tick(string timer)
        {
            // Calls the handler named after the timer, e.g. Tick("MouseTimer") calls
            // MouseTimer_Tick, so a test can step a timer without waiting for its interval.
            Call(form, timer + "_Tick", null, EventArgs.Empty);
        }

        [Fact]
        public void MainRunsOnlyFromTheLauncher()
        {
            // Main must return without opening a MainForm, both for an empty argument list and for
            // an arbitrary argument.
            MainForm.Main(new string[0]);
            MainForm.Main(new[] { "anything" });
            Assert.Empty(Application.OpenForms.Cast<Form>().OfType<MainForm>());
        }

        [Fact]
        public void StartHidesTheFormAndTheTrayMenuHoldsSettingsAndExit()
        {
            // Starting and stopping three times checks that each fresh start leaves no visible
            // window named One Switch Mouse after half a second, as xdotool reports.
            for (int i = 0; i < 3; i++)
            {
                Start();
                Pump(500);
                Assert.Equal("", OnScreen("One Switch Mouse"));
                Stop();
            }
            Start();
            ContextMenuStrip menu = Control<NotifyIcon>("notifyIcon").ContextMenuStrip;
            // The tray menu must hold exactly these two items, in this order.
            Assert.Equal(new[] { "Settings", "Exit" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
            Assert.False(Status.Visible);
        }

        [Fact]
        public void SettingsShowSavedValuesTakeChangesAndSurviveARestart()
        {
            Start();
            Control<ToolStripMenuItem>("settingsToolStripMenuItem").PerformClick();
            Pump(100);
            Assert.True(form.Visible);
            Assert.True(form.Enabled);
            Assert.Equal(Settings.Default.MouseSpeed, Control<TrackBar>("trackBarSpeed").Value);

            // Changing a control must write Settings.Default at once, before OK is pressed.
            Control<TrackBar>("trackBarSpeed").Value = 17;
            Control<CheckBox>("chkbdEnter").Checked = true;
            Control<RadioButton>("radioButtonStyle3").PerformClick();
            Assert.Equal(17, Settings.Default.MouseSpeed);
            Assert.True(Settings.Default.InputEnter);
            Assert.True(Settings.Default.Style3);

            Control<Button>("buttonOK").PerformClick();
            Assert.False(form.Visible);
            Stop();
            // Reload rereads the saved values, so the checks after the restart see what was
            // persisted and not the in-memory object.
            Settings.Default.Reload();
            Start();
            Assert.Equal(17, Control<TrackBar>("trackBarSpeed").Value);
            Assert.True(Control<CheckBox>("chkbdEnter").Checked);
            Assert.True(Control<RadioButton>("radioButtonStyle3").Checked);
        }

        [Fact]
        public void ATickedKeyPressShowsTheStatusFormAndFurtherPressesCycleDirections()
        {
            Start();
            Cursor.Position = new Point(300, 300);
            // MyKeyDown is called directly with a null sender; Space must act as a switch under
            // the default settings.
            form.MyKeyDown(null, new KeyEventArgs(Keys.Space));
            Assert.True(PumpUntil(() => Status.Visible));
            // With the pointer at (300, 300), the status form must sit 10 to 20 pixels right of it
            // and 5 to 15 pixels above it.
            Assert.InRange(Status.Left, 310, 320);
            Assert.InRange(Status.Top, 285, 295);
            Assert.Equal(State.SettingMouseDirection, SwitchState);
            Assert.Equal(Direction.Right, SwitchDirection);
            // The default style gives a 32-pixel image; the style test expects 24 with
            // radioButtonStyle2.
            Assert.Equal(32, Status.BackgroundImage.Width);

            var seen = new System.Collections.Generic.List<Direction>();
            // Each press and release moves the direction one step, Right to Down to Left to Up,
            // and then back to Right.
            for (int i = 0; i < 4; i++)
            {
                form.SwitchUp();
                form.SwitchDown();
                seen.Add(SwitchDirection);
            }
            Assert.Equal(new[] { Direction.Down, Direction.Left, Direction.Up, Direction.Right }, seen.ToArray());
        }

        [Fact]
        public void OnlyTickedKeysAndButtonsAreSwitches()
        {
            Start();
            Timer down = Control<Timer>("SwitchdownTimer");
            Timer up = Control<Timer>("SwitchupTimer");
            // D1 and the left button are not ticked by default, so the down timer must stay off.
            form.MyKeyDown(null, new KeyEventArgs(Keys.D1));
            form.MouseButton(null, new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
            Assert.False(down.Enabled);

            Control<CheckBox>("checkMouse2").Checked = true;
            // Once checkMouse2 is ticked, the right button with a click count of 0 starts the down
            // timer, and with a count of 1 it starts the up timer.
            form.MouseButton(null, new MouseEventArgs(MouseButtons.Right, 0, 0, 0, 0));
            Assert.True(down.Enabled);
            form.MouseButton(null, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
            Assert.True(up.Enabled);
            Assert.True(MainForm.MouseHandled);
        }

        [Fact]
        public void AKeyPressedOnTheDisplayReachesTheSwitchThroughTheHook()
        {
            Start();
            Cursor.Position = new Point(200, 200);
            // This input goes through the operating system, so it must reach the form via its
            // global hook and not by a direct call. The second keybd_event call runs before either
            // assertion, so it happens even when the wait fails.
            keybd_event(0x20, 0, 0, 0);
            bool pressed = PumpUntil(() => Status.Visible);
            keybd_event(0x20, 0, 2, 0);
            Assert.True(pressed);
            // The status form must then hide again within the default wait.
            Assert.True(PumpUntil(() => !Status.Visible));
        }

        /// <summary>
        /// Returns how far along x the pointer moves from (100, 300) at the given speed, with
        /// trackAccept at 1. The sequence is press, release, a 600 ms wait, then press and release
        /// again, which must end the movement. The motion goes right because Right is the first
        /// direction after Waiting, and y must stay at 300.
        /// </summary>
        private int Travel(int speed)
        {
            Control<TrackBar>("trackBarSpeed").Value = speed;
            Control<TrackBar>("trackAccept").Value = 1;
            Cursor.Position = new Point(100, 300);
            // Forcing Waiting makes every call start from the same state, even when an earlier
            // Travel left the form elsewhere.
            Set(form, "SwitchState", State.Waiting);
            form.SwitchDown();
            form.SwitchUp();
            Pump(600);
            form.SwitchDown();
            form.SwitchUp();
            // The acceleration timer is turned off so that no further movement changes the
            // measured x.
            Control<Timer>("AccellerationTimer").Enabled = false;
            Assert.Equal(300, Cursor.Position.Y);
            return Cursor.Position.X - 100;
        }

        [Fact]
        public void ReleasingMovesThePointerFasterWithMoreSpeedAndStopsAtTheEdge()
        {
            Start();
            int slow = Travel(1);
            int fast = Travel(20);
            Assert.InRange(slow, 1, 20);
            // Speed 20 must carry the pointer more than three times as far as speed 1; for
            // example, a slow travel of 10 needs a fast travel above 30.
            Assert.True(fast > 3 * slow, "fast " + fast + " slow " + slow);

            // Three pixels from the right edge of the virtual screen, the movement must end by
            // itself, which shows as the acceleration timer turning off.
            Cursor.Position = new Point(SystemInformation.VirtualScreen.Right - 3, 300);
            form.SwitchDown();
            form.SwitchUp();
            Assert.True(PumpUntil(() => !Control<Timer>("AccellerationTimer").Enabled));
        }

        [Fact]
        public void HoldingStepsThroughTheActionsAndStaysCancelled()
        {
            Start();
            form.SwitchDown();
            var seen = new System.Collections.Generic.List<State>();
            // Seven ticks while the switch is held step through each action; the sixth and seventh
            // both give MouseCancel, so it is the last state.
            for (int i = 0; i < 7; i++)
            {
                Tick("MouseTimer");
                seen.Add(SwitchState);
            }
            Assert.Equal(new[] { State.CancelMouse, State.LeftClick, State.RightClick, State.DoubleClick, State.Drag, State.MouseCancel, State.MouseCancel }, seen.ToArray());
            Assert.Equal(Direction.None, SwitchDirection);
            Assert.False(Status.Visible);
            // A release in MouseCancel must keep that state and start no movement.
            form.SwitchUp();
            Assert.Equal(State.MouseCancel, SwitchState);
            Assert.False(Control<Timer>("AccellerationTimer").Enabled);
        }

        /// <summary>
        /// Puts the form in the given action state, releases the switch, and returns what the hook
        /// recorded over the next 300 ms.
        /// </summary>
        private string Release(State action, XEvents x)
        {
            Set(form, "SwitchState", action);
            form.SwitchUp();
            return x.Take();
        }

        [Fact]
        public void ReleasingOnAnActionClicksAtThePointer()
        {
            Start();
            var x = new XEvents();
            Assert.Equal("down Left;up Left;", Release(State.LeftClick, x));
            Assert.Equal(State.Waiting, SwitchState);
            Assert.Equal("down Right;up Right;", Release(State.RightClick, x));
            Assert.Equal("down Left;up Left;down Left;up Left;", Release(State.DoubleClick, x));
            // Drag leaves the left button down; the next press plus one mouse tick releases it,
            // and a further tick sends nothing.
            Assert.Equal("down Left;", Release(State.Drag, x));

            form.SwitchDown();
            Tick("MouseTimer");
            Assert.Equal("up Left;", x.Take());
            Tick("MouseTimer");
            Assert.Equal("", x.Take());
            // The hook is stopped here, so it records nothing from the window test that follows.
            x.Stop();

            // Beside the right edge the status form lies left of the pointer, not under it.
            Rectangle screen = SystemInformation.VirtualScreen;
            // The target covers the pointer at screen.Right - 20, so one press on it shows the
            // click landed at the pointer and not on the status form.
            var target = new Target(new Rectangle(screen.Right - 200, 300, 200, 200));
            Cursor.Position = new Point(screen.Right - 20, 400);
            form.SwitchDown();
            Pump(300);
            Set(form, "SwitchState", State.LeftClick);
            form.SwitchUp();
            Assert.True(PumpUntil(() => target.Presses == 1));
        }

        [Fact]
        public void StylesChooseTheImageListAndCrosshairsFollowThePointer()
        {
            Start();
            // Style2 uses a 24-pixel image. The crosshair lines are 2 pixels thick and pass one
            // pixel right of and below the pointer: a pointer at (400, 200) gives a horizontal
            // line at y 201 and a vertical line at x 401.
            Control<RadioButton>("radioButtonStyle2").Checked = true;
            Control<CheckBox>("checkBoxCrossHairs").Checked = true;
            Cursor.Position = new Point(400, 200);
            form.SwitchDown();
            Assert.Equal(24, Status.BackgroundImage.Width);
            Form across = GetStatic<Form>(typeof(MainForm), "cr");
            Form down = Get<Form>(across, "vertical");
            Assert.True(across.Visible && down.Visible);
            Rectangle screen = SystemInformation.VirtualScreen;
            Assert.Equal(new Rectangle(screen.Left, 201, screen.Width, 2), across.Bounds);
            Assert.Equal(new Rectangle(401, screen.Top, 2, screen.Height), down.Bounds);

            Cursor.Position = new Point(400, 250);
            // Repainting the horizontal line form must move both lines to the new pointer
            // position, so a pointer at y 250 puts the line at 251.
            across.Invalidate();
            Pump(50);
            Assert.Equal(251, across.Top);
            Assert.Equal(401, down.Left);

            // The screen beside the lines takes a click.
            var target = new Target(new Rectangle(300, 150, 200, 200));
            // The point (380, 230) lies off both lines, so the click must reach the target
            // underneath.
            Cursor.Position = new Point(380, 230);
            mouse_event(2, 0, 0, 0, 0);
            mouse_event(4, 0, 0, 0, 0);
            Assert.True(PumpUntil(() => target.Presses == 1));
            // One more mouse tick must hide both crosshair lines.
            Tick("MouseTimer");
            Assert.False(across.Visible || down.Visible);
        }

        [Fact]
        public void JoystickButtonsActAsTheSwitch()
        {
            // STUB_JOYSTICK names the file before Start so the form can find it. Only the last
            // number changes: 1 must bring SettingMouseDirection, and 0 again must start the
            // acceleration timer.
            string file = Device("STUB_JOYSTICK");
            File.WriteAllText(file, "32767 32767 -1 0 0");
            Start();
            File.WriteAllText(file, "32767 32767 -1 0 1");
            Assert.True(PumpUntil(() => SwitchState == State.SettingMouseDirection));
            File.WriteAllText(file, "32767 32767 -1 0 0");
            Assert.True(PumpUntil(() => Control<Timer>("AccellerationTimer").Enabled));
            Control<Timer>("AccellerationTimer").Enabled = false;
        }

        [Fact]
        public void WithoutAJoystickNothingPolls()
        {
            Start();
            // With no STUB_JOYSTICK file set, timerDX must stay off.
            Assert.False(Control<Timer>("timerDX").Enabled);
        }

        [Fact]
        public void TheTactixTouchpadPressesAndReleasesTheSwitch()
        {
            string file = Device("STUB_TOUCHPAD");
            File.WriteAllText(file, "0 0 0");
            Start();
            File.WriteAllText(file, "500 500 40");
            Pump(200);
            // Touchpad input must leave the state at Waiting until checkBoxTactix is ticked.
            Assert.Equal(State.Waiting, SwitchState);

            Control<CheckBox>("checkBoxTactix").Checked = true;
            Assert.True(PumpUntil(() => SwitchState == State.SettingMouseDirection));
            // The static TouchClass flags must show Touching while the last number is 40; when it
            // drops to 15, Touching must clear and KillMouseInput must be set.
            Assert.True(TouchClass.Touching);
            File.WriteAllText(file, "500 500 15");
            Assert.True(PumpUntil(() => Control<Timer>("AccellerationTimer").Enabled));
            Assert.False(TouchClass.Touching);
            Assert.True(TouchClass.KillMouseInput);
            Control<Timer>("AccellerationTimer").Enabled = false;
        }

        [Fact]
        public void LabelsShowATranslationWhenOneExists()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "I18N.fr.txt");
            // Entries are key=value, with spaces around the equals sign trimmed, as Speed =
            // Vitesse shows; labelAcceleration has no entry, so it keeps its English text.
            File.WriteAllText(file, "Exit=Quitter\nSpeed = Vitesse\n");
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            // The UI culture chooses I18N.fr.txt; the finally block restores the culture and
            // deletes the file even when an assertion fails.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
            try
            {
                Start();
                Assert.Equal("Quitter", Control<ToolStripMenuItem>("toolStripMenuExit").Text);
                Assert.Equal("Vitesse", Control<Label>("labelSpeed").Text);
                Assert.Equal("Mouse Acceleration", Control<Label>("labelAcceleration").Text);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
                File.Delete(file);
            }
        }
    }
}
