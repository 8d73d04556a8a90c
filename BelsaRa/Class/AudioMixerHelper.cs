/*
 * Reads and sets the wave output volume through winmm, on a 0 to 65535 scale for both channels.
 */
using System;
using System.Runtime.InteropServices;

namespace BelsaRa.Class
{
    public static class AudioMixerHelper
    {
        [DllImport("winmm.dll")]
        private static extern int waveOutGetVolume(IntPtr hwo, out uint dwVolume);

        [DllImport("winmm.dll")]
        private static extern int waveOutSetVolume(IntPtr hwo, uint dwVolume);

        /// <summary>
        /// The left channel's volume, held in the low word.
        /// </summary>
        public static int GetVolume()
        {
            uint volume;
            waveOutGetVolume(IntPtr.Zero, out volume);
            return (int)(volume & 0xFFFF);
        }

        /// <summary>
        /// Sets both channels; values outside 0 to 65535 are clamped.
        /// </summary>
        public static void SetVolume(int volume)
        {
            uint channel = (uint)Math.Max(0, Math.Min(65535, volume));
            waveOutSetVolume(IntPtr.Zero, (channel << 16) | channel);
        }
    }
}
