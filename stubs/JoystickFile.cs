/*
 * Shared by the joystick stand-ins (DirectInput and Joy): the game controller this machine lacks is a
 * text file named by the environment variable STUB_JOYSTICK. The controller is attached while the file
 * exists; its one line holds whole numbers separated by spaces: x y pov, then one 0 or 1 per button
 * (for example "32767 32767 -1 1 0" holds button 0 down). Axes run 0 to 65535, pov is -1 when centred.
 */
using System;
using System.IO;

namespace Stubs
{
    internal static class JoystickFile
    {
        public const int Maximum = 65535;

        public static string Path
        {
            get { return Environment.GetEnvironmentVariable("STUB_JOYSTICK"); }
        }

        public static bool Attached
        {
            get { return !string.IsNullOrEmpty(Path) && File.Exists(Path); }
        }

        /// <summary>Reads x, y, pov and the buttons; throws IOException when the controller is gone.</summary>
        public static int[] Read()
        {
            if (!Attached)
                throw new IOException("no joystick attached");
            string[] parts = File.ReadAllText(Path).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int[] values = new int[Math.Max(3, parts.Length)];
            values[0] = values[1] = Maximum / 2;
            values[2] = -1;
            for (int i = 0; i < parts.Length; i++)
                values[i] = int.Parse(parts[i]);
            return values;
        }
    }
}
