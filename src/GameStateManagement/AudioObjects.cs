using Microsoft.Xna.Framework.Audio;

namespace Orbitroid
{
    /// <summary>
    /// The XACT objects of the game, made once by the game and handed to the screens.
    /// </summary>
    public struct AudioObjects
    {
        public AudioEngine audioEngine;
        public WaveBank waveBank;
        public SoundBank soundBank;
    }
}
