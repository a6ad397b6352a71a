/*
 * Stand-in for the system mixer helper: it keeps the volume level (0 to 65535) in the process and
 * prints each change, as this machine has no mixer to set.
 */
using System;

namespace MixerSpace
{
    public static class AudioMixerHelper
    {
        private static int volume = 32768;

        public static int GetVolume()
        {
            return volume;
        }

        public static void SetVolume(int level)
        {
            volume = Math.Max(0, Math.Min(65535, level));
            Console.WriteLine("volume " + volume);
        }
    }
}
