/*
 * Stand-in for the gma global keyboard and mouse hook. It reads the XInput 2.2 raw events of the X
 * display named by DISPLAY, so keys, mouse buttons and the wheel used anywhere on the display are
 * reported, not only in this program's windows, and releases arrive during pointer grabs too.
 * Events are raised on the thread that created the hook. Mouse button events carry Clicks 0 for a
 * press and 1 for a release; the wheel comes as a Delta of +120 or -120. Stop drops the events that
 * arrive until Start, including those the program itself injected meanwhile.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace gma.System.Windows
{
    public class UserActivityHook
    {
        private const int GenericEvent = 35;
        private const int XI_RawKeyPress = 13, XI_RawKeyRelease = 14, XI_RawButtonPress = 15, XI_RawButtonRelease = 16, XI_RawMotion = 17;

        private readonly bool reportMoves;
        private readonly bool reportKeys;
        private readonly SynchronizationContext context;
        private readonly object xlock = new object();
        private IntPtr display;
        private IntPtr root;
        private int opcode;
        private volatile bool running;

        public event MouseEventHandler OnMouseActivity;
        public event KeyEventHandler KeyDown;
        public event KeyPressEventHandler KeyPress;
        public event KeyEventHandler KeyUp;

        public UserActivityHook() : this(true, true)
        {
        }

        /// <summary>reportMoves: also report pointer movement; reportKeys: report the keyboard.
        /// Buttons and the wheel are always reported.</summary>
        public UserActivityHook(bool reportMoves, bool reportKeys)
        {
            this.reportMoves = reportMoves;
            this.reportKeys = reportKeys;
            context = SynchronizationContext.Current;
            display = XOpenDisplay(IntPtr.Zero);
            if (display == IntPtr.Zero)
                throw new InvalidOperationException("cannot open the X display");
            int ev, err;
            if (!XQueryExtension(display, "XInputExtension", out opcode, out ev, out err))
                throw new InvalidOperationException("no XInput extension");
            int major = 2, minor = 2;
            XIQueryVersion(display, ref major, ref minor);
            root = XDefaultRootWindow(display);
            byte[] bits = new byte[3];
            foreach (int type in new[] { XI_RawKeyPress, XI_RawKeyRelease, XI_RawButtonPress, XI_RawButtonRelease, XI_RawMotion })
                bits[type >> 3] |= (byte)(1 << (type & 7));
            GCHandle pin = GCHandle.Alloc(bits, GCHandleType.Pinned);
            try
            {
                var mask = new XIEventMask { deviceid = 1 /* XIAllMasterDevices */, mask_len = bits.Length, mask = pin.AddrOfPinnedObject() };
                XISelectEvents(display, root, ref mask, 1);
                XSync(display, false);
            }
            finally
            {
                pin.Free();
            }
            var reader = new Thread(Read) { IsBackground = true, Name = "UserActivityHook" };
            reader.Start();
            Start();
        }

        public void Start()
        {
            lock (xlock)
            {
                XSync(display, true);
                running = true;
            }
        }

        public void Stop()
        {
            running = false;
        }

        private void Read()
        {
            IntPtr xevent = Marshal.AllocHGlobal(192);
            while (true)
            {
                lock (xlock)
                {
                    while (XPending(display) > 0)
                    {
                        XNextEvent(display, xevent);
                        if (Marshal.ReadInt32(xevent) == GenericEvent && Marshal.ReadInt32(xevent, 32) == opcode && XGetEventData(display, xevent))
                        {
                            int type = Marshal.ReadInt32(xevent, 36);
                            IntPtr data = Marshal.ReadIntPtr(xevent, 48);
                            int detail = Marshal.ReadInt32(data, 56);
                            XFreeEventData(display, xevent);
                            if (running)
                                Handle(type, detail);
                        }
                    }
                }
                Thread.Sleep(5);
            }
        }

        /// <summary>Runs on the reader thread with the display locked.</summary>
        private void Handle(int type, int detail)
        {
            if (type == XI_RawKeyPress || type == XI_RawKeyRelease)
            {
                if (!reportKeys)
                    return;
                ulong keysym = (ulong)XkbKeycodeToKeysym(display, (byte)detail, 0, 1);
                if (keysym < 0xffae || keysym > 0xffb9)
                    keysym = (ulong)XkbKeycodeToKeysym(display, (byte)detail, 0, 0);
                Keys key = KeyFromKeysym(keysym);
                char c = CharFromKeysym(keysym);
                if (type == XI_RawKeyPress)
                {
                    Raise(() =>
                    {
                        if (KeyDown != null && key != Keys.None) KeyDown(this, new KeyEventArgs(key));
                        if (KeyPress != null && c != '\0') KeyPress(this, new KeyPressEventArgs(c));
                    });
                }
                else if (KeyUp != null && key != Keys.None)
                {
                    Raise(() => KeyUp(this, new KeyEventArgs(key)));
                }
                return;
            }
            if (type == XI_RawMotion && !reportMoves)
                return;
            IntPtr r, child;
            int x, y, wx, wy;
            uint m;
            XQueryPointer(display, root, out r, out child, out x, out y, out wx, out wy, out m);
            MouseButtons button = MouseButtons.None;
            int delta = 0;
            if (type != XI_RawMotion)
            {
                switch (detail)
                {
                    case 1: button = MouseButtons.Left; break;
                    case 2: button = MouseButtons.Middle; break;
                    case 3: button = MouseButtons.Right; break;
                    case 4: delta = type == XI_RawButtonPress ? 120 : 0; break;
                    case 5: delta = type == XI_RawButtonPress ? -120 : 0; break;
                    case 8: button = MouseButtons.XButton1; break;
                    case 9: button = MouseButtons.XButton2; break;
                }
                if (button == MouseButtons.None && delta == 0)
                    return;
            }
            int clicks = type == XI_RawButtonRelease ? 1 : 0;
            Raise(() =>
            {
                if (OnMouseActivity != null) OnMouseActivity(this, new MouseEventArgs(button, clicks, x, y, delta));
            });
        }

        private void Raise(Action action)
        {
            if (context != null)
                context.Post(_ => { if (running) action(); }, null);
            else
                action();
        }

        private static Keys KeyFromKeysym(ulong ks)
        {
            if (ks >= 'a' && ks <= 'z') return Keys.A + (int)(ks - 'a');
            if (ks >= 'A' && ks <= 'Z') return Keys.A + (int)(ks - 'A');
            if (ks >= '0' && ks <= '9') return Keys.D0 + (int)(ks - '0');
            if (ks >= 0xffb0 && ks <= 0xffb9) return Keys.NumPad0 + (int)(ks - 0xffb0);
            if (ks >= 0xffbe && ks <= 0xffc9) return Keys.F1 + (int)(ks - 0xffbe);
            switch (ks)
            {
                case 0x20: return Keys.Space;
                case 0xff0d: case 0xff8d: return Keys.Return;
                case 0xff08: return Keys.Back;
                case 0xff09: return Keys.Tab;
                case 0xff1b: return Keys.Escape;
                case 0xffff: return Keys.Delete;
                case 0xff50: return Keys.Home;
                case 0xff51: return Keys.Left;
                case 0xff52: return Keys.Up;
                case 0xff53: return Keys.Right;
                case 0xff54: return Keys.Down;
                case 0xff55: return Keys.PageUp;
                case 0xff56: return Keys.PageDown;
                case 0xff57: return Keys.End;
                case 0xff63: return Keys.Insert;
                case 0xffae: return Keys.Decimal;
                case 0xffe1: return Keys.LShiftKey;
                case 0xffe2: return Keys.RShiftKey;
                case 0xffe3: return Keys.LControlKey;
                case 0xffe4: return Keys.RControlKey;
                case 0xffe9: return Keys.LMenu;
                case 0xffea: return Keys.RMenu;
            }
            return Keys.None;
        }

        private static char CharFromKeysym(ulong ks)
        {
            if (ks >= 0x20 && ks <= 0x7e) return (char)ks;
            if (ks >= 0xffb0 && ks <= 0xffb9) return (char)('0' + (int)(ks - 0xffb0));
            if (ks == 0xffae) return '.';
            if (ks == 0xff0d || ks == 0xff8d) return '\r';
            return '\0';
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct XIEventMask
        {
            public int deviceid;
            public int mask_len;
            public IntPtr mask;
        }

        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] private static extern bool XQueryExtension(IntPtr display, string name, out int opcode, out int firstEvent, out int firstError);
        [DllImport("libX11.so.6")] private static extern int XSync(IntPtr display, bool discard);
        [DllImport("libX11.so.6")] private static extern int XPending(IntPtr display);
        [DllImport("libX11.so.6")] private static extern int XNextEvent(IntPtr display, IntPtr xevent);
        [DllImport("libX11.so.6")] private static extern bool XGetEventData(IntPtr display, IntPtr cookie);
        [DllImport("libX11.so.6")] private static extern void XFreeEventData(IntPtr display, IntPtr cookie);
        [DllImport("libX11.so.6")] private static extern IntPtr XkbKeycodeToKeysym(IntPtr display, byte keycode, int group, int level);
        [DllImport("libX11.so.6")] private static extern bool XQueryPointer(IntPtr display, IntPtr window, out IntPtr root, out IntPtr child, out int rootX, out int rootY, out int winX, out int winY, out uint mask);
        [DllImport("libXi.so.6")] private static extern int XIQueryVersion(IntPtr display, ref int major, ref int minor);
        [DllImport("libXi.so.6")] private static extern int XISelectEvents(IntPtr display, IntPtr window, ref XIEventMask masks, int count);
    }
}
