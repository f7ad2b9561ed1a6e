using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Orbitroid
{
    /// <summary>
    /// The music of the game: one cue at a time, played from the "Music" category,
    /// which fades out before it stops or before the next cue plays.
    /// </summary>
    public class Music
    {
        #region Fields

        /// <summary>
        /// Music is enabled.
        /// </summary>
        public bool active = true;

        /// <summary>
        /// The cue was paused by the pause menu.
        /// </summary>
        public bool paused;

        public Cue cue;

        AudioObjects audio;
        AudioCategory category;
        float volume = 1;
        float fadeRate;
        bool fading;
        string nextCue;

        #endregion

        public Music(AudioObjects audio)
        {
            this.audio = audio;
            category = audio.audioEngine.GetCategory("Music");
        }

        /// <summary>
        /// Stops the current cue and plays another at full volume.
        /// </summary>
        public void Play(string cueName)
        {
            Stop();
            volume = 1;
            category.SetVolume(volume);
            cue = audio.soundBank.GetCue(cueName);
            cue.Play();
        }

        public void Stop()
        {
            if (cue != null)
                cue.Stop(AudioStopOptions.Immediate);
            fading = false;
            paused = false;
            nextCue = null;
        }

        /// <summary>
        /// Fades the music out at a rate per millisecond, then stops it.
        /// </summary>
        public void StartFadeOut(float rate)
        {
            fadeRate = rate;
            fading = true;
            nextCue = null;
        }

        /// <summary>
        /// Fades the music out at a rate per millisecond, then plays another cue.
        /// </summary>
        public void StartFadeOutAndPlay(float rate, string cueName)
        {
            StartFadeOut(rate);
            nextCue = cueName;
        }

        /// <summary>
        /// One step of a fade: the volume drops by elapsed milliseconds times the rate; at zero it stops.
        /// </summary>
        public void FadeOutAndStop(float elapsedMs, float rate)
        {
            volume -= elapsedMs * rate;
            if (volume <= 0)
            {
                volume = 0;
                Stop();
            }
            category.SetVolume(volume);
        }

        /// <summary>
        /// True when no cue is playing or paused.
        /// </summary>
        public bool Stopped()
        {
            return cue == null || !(cue.IsPlaying || cue.IsPaused);
        }

        public void Update(GameTime gameTime)
        {
            if (!fading)
                return;

            string next = nextCue;
            FadeOutAndStop((float)gameTime.ElapsedGameTime.TotalMilliseconds, fadeRate);
            if (!fading && next != null)
                Play(next);
        }
    }
}
