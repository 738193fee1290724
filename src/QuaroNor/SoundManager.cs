/*
 * Singleton component that plays short UI sound effects through its own AudioSource and forwards
 * song playback calls to a SoundManagerImpl. Awake registers the instance, keeps it alive across
 * scene loads and creates the UnityAudio backend. Sound effects are played only when the
 * "sound_fx" preference is 1. App pause handling pauses and later unpauses music only when
 * supportSuperpowered is true.
 */
using System;
using QuaroNor;
using UnityEngine;

namespace QuaroNor
{
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake. The instance getter creates a host GameObject on demand when none is set.
        /// </summary>
        static SoundManager _instance;

        public AudioClip audioOnClick;
        internal bool supportSuperpowered = false;
        public AudioSource audioSource = null;

        SoundManagerImpl soundImpl = null;

        bool lockSwitch = false;

        private bool isSoundFxEnabled
        {
            get
            {
                // A missing key reads as 1, so sound effects are on by default.
                return PlayerPrefs.GetInt("sound_fx", 1) == 1;
            }
        }

        private static void Log(object message)
        {
            Utils.Log("SoundManager", message);
        }

        public static SoundManager instance
        {
            get
            {
                // AddComponent runs the new component's Awake right away, which registers it and
                // creates the backend before the getter returns.
                if (_instance == null)
                {
                    GameObject obj = new GameObject("SoundManager");
                    _instance = obj.AddComponent<SoundManager>();
                }
                return _instance;
            }
        }

        void Awake()
        {
            _instance = this;
            DontDestroyOnLoad(this);
            Log("supportSuperpowered = " + supportSuperpowered);
            // soundImpl is assigned only here. Methods that call it without a null check, such as
            // playMp3, stopMp3 and isPlaying, throw if they are used before Awake.
            soundImpl = new UnityAudio();
            soundImpl.init();
        }

        public void checkToSwitchSoundImpl()
        {
        }

        public void playClip(AudioClip clip)
        {
            if (isSoundFxEnabled && clip != null)
            {
                // The AudioSource is created on the first effect and then shared, so a new clip
                // replaces whatever effect is still playing.
                if (audioSource == null)
                {
                    audioSource = gameObject.AddComponent<AudioSource>();
                    audioSource.playOnAwake = false;
                }

                audioSource.clip = clip;
                audioSource.Play();
            }
        }

        public void stopClip(AudioClip clip)
        {
            // Scans every AudioSource in the scene and stops only the first one holding this clip.
            // A null clip throws on the Equals call.
            foreach (AudioSource audio in FindObjectsOfType(typeof(AudioSource)))
            {
                if(clip.Equals(audio.clip))
                {
                    audio.Stop();
                    break;
                }
            }
        }

        public static void playSoundOnClick()
        {
            // Goes through the instance getter, so it works even before any SoundManager exists,
            // although a newly created one has no click clip and plays nothing.
            instance.playClip(instance.audioOnClick);
        }

        // ==============================Sound Engine functions============================

        internal void loadSong(SongData songData, bool playOnLoaded = false, float position = 0, Action callback = null)
        {
            lockSwitch = true;
            soundImpl.loadSong(this, songData, playOnLoaded, position, callback);
        }

        internal void playMp3()
        {
            Log("playMp3");
            soundImpl.play();
        }

        public bool isPlaying()
        {
            return soundImpl.isPlaying();
        }

        internal void stopMp3()
        {
            soundImpl.stop();
        }

        internal void seekTo(float time)
        {
            Log("seekTo: " + time);
            soundImpl.seekTo(time);
        }

        public void pauseMp3()
        {
            soundImpl.pause();
        }

        public void unPauseMp3()
        {
            soundImpl.unPause();
        }

        public void unloadSoundMp3()
        {
            if (soundImpl != null)
            {
                soundImpl.unloadSong();
            }
        }

        internal void fadeOutMusic(int time)
        {
            if (soundImpl != null)
            {
                soundImpl.fadeOutMusic(time);
            }
        }

        public void resetVelocity()
        {
            if (soundImpl != null)
            {
                soundImpl.resetVelocity();
            }
        }

        public float currentMp3Time()
        {
            return soundImpl.currentTime();
        }

        bool isPlayingBeforePaused = false;
        void OnApplicationPause(bool pauseStatus)
        {
            if (supportSuperpowered)
            {
                if (pauseStatus == true)
                {
                    isPlayingBeforePaused = isPlaying();
                    // Pause the music here
                    pauseMp3();
                }
                else
                {
                    if (isPlayingBeforePaused)
                    {
                        // The flag is cleared so that a later resume does not unpause music that
                        // was not playing at the time the app was paused.
                        isPlayingBeforePaused = false;
                        unPauseMp3();
                    }
                    // Un-pause the music here, careful this logic will call on start! as OnApplicationPause(false) will call on start.
                }
            }
        }

        internal void setMusicSpeed(float percent)
        {
            if (soundImpl != null)
            {
                soundImpl.setMusicSpeed(percent);
            }
        }
    }

}
