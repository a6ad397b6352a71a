/*
 * The touchpad state that timerCirque_Tick keeps between samples.
 */
namespace OneSwitchMouse
{
    public static class TouchClass
    {
        /// <summary>True while the last sample had a finger on the pad (z above 15).</summary>
        public static bool Touching;

        /// <summary>Set while the pad is in use, so a finger there is not taken as mouse input.</summary>
        public static bool KillMouseInput;
    }
}
