/*
 * Stand-in for the SAPI SpeechLib voice: Speak hands the text to Debian's espeak-ng. With
 * SVSFPurgeBeforeSpeak whatever is still being spoken is stopped first.
 */
using System;
using System.Diagnostics;

namespace SpeechLib
{
    [Flags]
    public enum SpeechVoiceSpeakFlags { SVSFDefault = 0, SVSFlagsAsync = 1, SVSFPurgeBeforeSpeak = 2 }

    public interface SpVoice
    {
        int Speak(string Text, SpeechVoiceSpeakFlags Flags);
    }

    public class SpVoiceClass : SpVoice
    {
        private Process speaking;

        public int Speak(string Text, SpeechVoiceSpeakFlags Flags)
        {
            if ((Flags & SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak) != 0 && speaking != null && !speaking.HasExited)
                speaking.Kill();
            if (string.IsNullOrEmpty(Text))
                return 0;
            var info = new ProcessStartInfo("espeak-ng", "--stdin") { UseShellExecute = false, RedirectStandardInput = true };
            speaking = Process.Start(info);
            speaking.StandardInput.WriteLine(Text);
            speaking.StandardInput.Close();
            return 0;
        }
    }
}
