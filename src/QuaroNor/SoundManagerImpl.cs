/*
 * Lists what an engine must offer: loading a SongData with a completion callback, starting,
 * pausing, stopping and seeking playback, fading out, changing speed, and reporting the current
 * time.
 */
using System;
using UnityEngine;

namespace QuaroNor
{
    /// <summary>
    /// The music engine behind SoundManager.
    /// </summary>
    public interface SoundManagerImpl
    {
        void init();
        void loadSong(MonoBehaviour behaviour, SongData songData, bool playOnLoaded, float position, Action callback);
        void play();
        bool isPlaying();
        void stop();
        void seekTo(float time);
        void pause();
        void unPause();
        void unloadSong();
        void fadeOutMusic(int time);
        void resetVelocity();
        void setMusicSpeed(float percent);
        float currentTime();
    }
}
