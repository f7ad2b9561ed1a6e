// Stand-in for the XNA Framework 3.1 audio (XACT): the engine, wave bank and sound bank need their files;
// "Sound Bank.xsb" is a text list of the cue names, one a line (the name, then its category when not "Default"),
// and any other cue name throws, as XACT does. The global settings file lists the categories, one a line.
// Cues change state for real (play, pause, resume, stop) and make no sound; categories keep their volume.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions { AsAuthored, Immediate }

    internal static class AudioFiles
    {
        /// <summary>Relative paths are taken from the program's own folder, as XNA took them from the title's.</summary>
        public static string Open(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, path);
            if (!File.Exists(full))
                throw new FileNotFoundException("XACT file not found", full);
            return full;
        }
    }

    public class AudioEngine
    {
        internal readonly Dictionary<string, float> volumes = new Dictionary<string, float>();
        internal readonly List<Cue> cues = new List<Cue>();

        public AudioEngine(string settingsFile)
        {
            foreach (string line in File.ReadAllLines(AudioFiles.Open(settingsFile)))
                if (line.Trim().Length > 0)
                    volumes[line.Trim()] = 1f;
        }

        public AudioCategory GetCategory(string name)
        {
            if (!volumes.ContainsKey(name))
                throw new InvalidOperationException("No audio category " + name);
            return new AudioCategory(this, name);
        }

        public void Update()
        {
            // Here Update only drops stopped or disposed cues from the list that
            // AudioCategory.Stop walks, unlike XNA, where the engine's update does the periodic
            // work that keeps the sound playing.
            cues.RemoveAll(c => c.IsDisposed || c.IsStopped);
        }
    }

    public struct AudioCategory
    {
        readonly AudioEngine engine;

        internal AudioCategory(AudioEngine engine, string name)
        {
            this.engine = engine;
            Name = name;
        }

        public string Name { get; private set; }

        public void SetVolume(float volume)
        {
            if (volume < 0)
                throw new ArgumentOutOfRangeException("volume");
            engine.volumes[Name] = volume;
        }

        Cue[] Cues()
        {
            string name = Name;
            return engine.cues.Where(c => c.Category == name).ToArray();
        }

        public void Stop(AudioStopOptions options)
        {
            foreach (Cue cue in Cues())
                cue.Stop(options);
        }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string waveBankFilename)
        {
            // In this stub the wave bank file only has to exist; XNA loads the wave data from it.
            AudioFiles.Open(waveBankFilename);
        }
    }

    public class SoundBank
    {
        readonly AudioEngine engine;
        readonly Dictionary<string, string> categories = new Dictionary<string, string>();

        public SoundBank(AudioEngine audioEngine, string filename)
        {
            engine = audioEngine;
            foreach (string line in File.ReadAllLines(AudioFiles.Open(filename)))
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0)
                    categories[words[0]] = words.Length > 1 ? words[1] : "Default";
            }
        }

        public Cue GetCue(string name)
        {
            string category;
            if (!categories.TryGetValue(name, out category))
                throw new ArgumentException("The sound bank has no cue named " + name);
            return new Cue(engine, name, category);
        }

        public void PlayCue(string name)
        {
            GetCue(name).Play();
        }
    }

    public class Cue : IDisposable
    {
        readonly AudioEngine engine;

        internal Cue(AudioEngine engine, string name, string category)
        {
            this.engine = engine;
            Name = name;
            Category = category;
            IsPrepared = true;
        }

        public string Name { get; private set; }
        internal string Category { get; private set; }
        public bool IsPrepared { get; private set; }
        public bool IsPlaying { get; private set; }
        public bool IsPaused { get; private set; }
        public bool IsStopped { get; private set; }
        public bool IsDisposed { get; private set; }

        public void Play()
        {
            if (!IsPrepared)
                throw new InvalidOperationException("The cue " + Name + " has already been played.");
            IsPrepared = false;
            IsPlaying = true;
            engine.cues.Add(this);
        }

        public void Pause()
        {
            if (IsPlaying)
            {
                IsPlaying = false;
                IsPaused = true;
            }
        }

        public void Resume()
        {
            if (IsPaused)
            {
                IsPaused = false;
                IsPlaying = true;
            }
        }

        /// <summary>
        /// The options argument is ignored in this stub: the cue is marked stopped at once, unlike
        /// XNA, where AsAuthored lets the cue end as set in the XACT project, which may include a
        /// release or fade.
        /// </summary>
        public void Stop(AudioStopOptions options)
        {
            IsPrepared = false;
            IsPlaying = false;
            IsPaused = false;
            IsStopped = true;
        }

        /// <summary>Positions the cue in 3D; as in XACT, only before it plays or while it plays.</summary>
        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
            // This stub only checks for null and positions nothing, unlike XNA, which computes the
            // cue's 3D sound from the listener and the emitter.
            if (listener == null || emitter == null)
                throw new ArgumentNullException(listener == null ? "listener" : "emitter");
        }

        public void Dispose()
        {
            IsDisposed = true;
            IsPlaying = false;
        }
    }

    public class AudioListener
    {
        public Vector3 Position { get; set; }
    }

    public class AudioEmitter
    {
        public Vector3 Position { get; set; }
    }

    public enum SoundState { Playing, Paused, Stopped }

    /// <summary>A sound effect read from a .wav asset; it makes no sound.</summary>
    public class SoundEffect
    {
        internal SoundEffect(string name) { Name = name; }

        public string Name { get; private set; }

        public SoundEffectInstance CreateInstance() { return new SoundEffectInstance(this); }
    }

    public class SoundEffectInstance : IDisposable
    {
        internal SoundEffectInstance(SoundEffect effect)
        {
            SoundEffect = effect;
            State = SoundState.Stopped;
            Volume = 1;
        }

        internal SoundEffect SoundEffect { get; private set; }
        public SoundState State { get; private set; }
        public float Volume { get; set; }
        public float Pitch { get; set; }
        public float Pan { get; set; }
        public bool IsLooped { get; set; }
        public bool IsDisposed { get; private set; }

        public void Play() { State = SoundState.Playing; }
        public void Stop() { State = SoundState.Stopped; }

        public void Dispose() { IsDisposed = true; State = SoundState.Stopped; }
    }
}
