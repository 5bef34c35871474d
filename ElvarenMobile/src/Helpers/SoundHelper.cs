using System.Diagnostics;

namespace Elvaren.Mobile.Helpers
{
    /// <summary>
    /// Sound effects. The device stand-in has no audio output, so the sound is only logged.
    /// </summary>
    public static class SoundHelper
    {
        public static void PlaySound(string file)
        {
            Debug.WriteLine($"Sound: {file}");
        }
    }
}
