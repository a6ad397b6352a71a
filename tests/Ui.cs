/*
 * Gives each test class a Windows Forms synchronization context and message pumping, so forms,
 * timers and hooks run on the test thread between assertions. Reflection helpers reach private and
 * static fields and methods by name. Device records environment variables and temporary files,
 * which Dispose clears and deletes after disposing every open form. XEvents, OnScreen, Target and
 * the two user32 imports let tests send and watch real input and windows on the display.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>Runs each test with a Windows Forms message pump on its thread, as the programs have.</summary>
    public abstract class Ui : IDisposable
    {
        protected Ui()
        {
            // Installed before any form is made, so work posted to the context runs on this thread
            // whenever Application.DoEvents pumps.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // Relative paths then resolve against the folder holding the test binaries.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Holds pairs in order, a variable name followed by its file, which Dispose reads two at a
        /// time.
        /// </summary>
        private readonly System.Collections.Generic.List<string> devices = new System.Collections.Generic.List<string>();

        /// <summary>A file for a device stand-in, named by the environment variable until the test ends.</summary>
        protected string Device(string variable)
        {
            string file = System.IO.Path.GetTempFileName();
            Environment.SetEnvironmentVariable(variable, file);
            devices.Add(variable);
            devices.Add(file);
            return file;
        }

        public virtual void Dispose()
        {
            // The open forms are copied first, because disposing a form removes it from
            // Application.OpenForms while the loop runs.
            foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
                f.Dispose();
            // Pumping lets messages left by the disposed forms be handled before the next test
            // starts.
            Pump(50);
            for (int i = 0; i < devices.Count; i += 2)
            {
                Environment.SetEnvironmentVariable(devices[i], null);
                System.IO.File.Delete(devices[i + 1]);
            }
        }

        protected static void Pump(int ms)
        {
            // Pumps for the full time even when nothing is pending, sleeping 5 ms per round.
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>Pumps until the condition holds, for at most ms.</summary>
        protected static bool PumpUntil(Func<bool> condition, int ms = 3000)
        {
            var watch = Stopwatch.StartNew();
            // The condition is checked before each round, so a condition that already holds
            // returns true at once without pumping.
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > ms)
                    return false;
                Application.DoEvents();
                Thread.Sleep(5);
            }
            return true;
        }

        protected static FieldInfo Field(Type type, string name)
        {
            // GetField does not return private fields declared on a base type, so each base type
            // is searched in turn until the name is found.
            for (; type != null; type = type.BaseType)
            {
                FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                    return f;
            }
            throw new MissingFieldException(name);
        }

        protected static T Get<T>(object target, string name)
        {
            return (T)Field(target.GetType(), name).GetValue(target);
        }

        protected static T GetStatic<T>(Type type, string name)
        {
            return (T)Field(type, name).GetValue(null);
        }

        protected static void Set(object target, string name, object value)
        {
            Field(target.GetType(), name).SetValue(target, value);
        }

        protected static object Call(object target, string name, params object[] args)
        {
            // The method is looked up on the target's runtime type only, unlike Field, which also
            // walks the base types.
            MethodInfo m = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrowing the inner exception lets a test see the handler's own exception
                // instead of the reflection wrapper.
                throw e.InnerException;
            }
        }

        /// <summary>Records the keys and mouse buttons that reach the X server, from whatever client.</summary>
        protected class XEvents
        {
            public string Seen = "";
            private readonly gma.System.Windows.UserActivityHook hook = new gma.System.Windows.UserActivityHook(false, true);

            public XEvents()
            {
                // A click count of 0 is recorded as down and any other count as up, giving strings
                // such as "down Left;up Left;".
                hook.OnMouseActivity += (s, e) => Seen += (e.Clicks == 0 ? "down " : "up ") + e.Button + ";";
                hook.KeyDown += (s, e) => Seen += "key " + e.KeyCode + ";";
                // Pumping after subscribing gives the hook time to start before the caller sends
                // input.
                Pump(100);
            }

            /// <summary>
            /// Pumps for ms so that events can arrive, then returns what was recorded and clears
            /// it.
            /// </summary>
            public string Take(int ms = 300)
            {
                Pump(ms);
                string seen = Seen;
                Seen = "";
                return seen;
            }

            public void Stop()
            {
                hook.Stop();
            }
        }

        /// <summary>The ids of the windows on screen whose name matches, as xdotool finds them.</summary>
        protected static string OnScreen(string name)
        {
            var info = new ProcessStartInfo("xdotool", "search --onlyvisible --name \"" + name + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(info))
            {
                string ids = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // An empty string after trimming means no visible window matched.
                return ids.Trim();
            }
        }

        /// <summary>A plain window at the bounds given that counts the mouse presses it gets.</summary>
        protected class Target : Form
        {
            public int Presses;

            public Target(Rectangle bounds)
            {
                FormBorderStyle = FormBorderStyle.None;
                StartPosition = FormStartPosition.Manual;
                Bounds = bounds;
                MouseDown += (s, e) => Presses++;
                Show();
                // Pumping after Show gives the window time to appear before a test moves the
                // pointer onto it.
                Pump(300);
            }
        }

        [DllImport("user32.dll")]
        protected static extern void keybd_event(byte vk, byte scan, uint flags, int extra);

        [DllImport("user32.dll")]
        protected static extern void mouse_event(uint flags, int dx, int dy, uint data, int extra);
    }
}
