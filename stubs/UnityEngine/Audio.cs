// Stand-in for the Unity engine's audio: a clip is silent; an AudioSource's time advances with frames (times pitch)
// while it plays, so the game's music clock runs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioType { MPEG = 13 }

    public class AudioClip : Object
    {
        // Long enough for any song.
        public float length { get; } = 600f;
        internal static AudioClip Silent(string name) => new AudioClip { name = name };
        public bool UnloadAudioData() => true;
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();
        float _time;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        /// <summary>
        /// loop has no setter here, so it stays false and no clip ever loops, unlike Unity, where
        /// loop can be set.
        /// </summary>
        public bool loop { get; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        public float time
        {
            get { return _time; }
            set { _time = Math.Max(0, value); }
        }

        /// <summary>
        /// Calling Play on a source that is already playing keeps its current time here, whereas
        /// Unity restarts the clip.
        /// </summary>
        public void Play() { if (clip == null) return; isPlaying = true; if (!playing.Contains(this)) playing.Add(this); }
        public void Stop() { isPlaying = false; _time = 0; playing.Remove(this); }
        public void Pause() { isPlaying = false; playing.Remove(this); }
        public void UnPause() => Play();

        internal static void ResetAll() => playing.Clear();

        internal static void AdvanceAll(float dt)
        {
            foreach (AudioSource s in playing.ToList())
            {
                if (s.destroyed || s.clip == null) { playing.Remove(s); continue; }
                s._time += dt * s.pitch;
                if (s._time >= s.clip.length)
                {
                    if (s.loop) s._time -= s.clip.length;
                    else { s.isPlaying = false; s._time = 0; playing.Remove(s); }
                }
            }
        }
    }
}
