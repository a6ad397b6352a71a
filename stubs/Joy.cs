/*
 * Stand-in for the Joy joystick wrapper that Glass reads, only the members it calls. The joystick is
 * the file named by STUB_JOYSTICK (see JoystickFile.cs), driven the same way as the DirectInput
 * stand-in: Read takes a fresh sample, and reports a joystick that is not attached as one at rest
 * (centred, no button down).
 */
using Stubs;

namespace Joy
{
    public class JoystickClass
    {
        private static readonly int[] AtRest = { JoystickFile.Maximum / 2, JoystickFile.Maximum / 2, -1 };
        private int[] values = AtRest;

        public JoystickClass(int index)
        {
        }

        public static int GetDeviceCount()
        {
            return JoystickFile.Attached ? 1 : 0;
        }

        public int MaximumX { get { return JoystickFile.Maximum; } }

        public int MaximumY { get { return JoystickFile.Maximum; } }

        public int XPosition { get { return values[0]; } }

        public int YPosition { get { return values[1]; } }

        /// <summary>Hundredths of a degree clockwise from up, or -1 when the hat is centred.</summary>
        public int POVAngle { get { return values[2]; } }

        public void Read()
        {
            values = JoystickFile.Attached ? JoystickFile.Read() : AtRest;
        }

        public bool this[byte button]
        {
            get { return button + 3 < values.Length && values[button + 3] != 0; }
        }
    }
}
