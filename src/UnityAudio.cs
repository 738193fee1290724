/*
 * Plays song audio through one AudioSource, created on first load under the caller's transform.
 * loadSong picks the source by song origin. Device files and downloaded files load by URL in a
 * coroutine, while bundled local songs load synchronously from Resources. Every control does
 * nothing until a clip is loaded.
 */
using System;
using System.IO;
using DG.Tweening;
using UnityEngine;
using QuaroNor;

public class UnityAudio : SoundManagerImpl
{
	AudioSource audioSource;
	internal bool isLoaded;

	/// <summary>
	/// Set by any direct volume change; it makes a running fade skip its remaining steps.
	/// </summary>
	bool didResetVolume = false;

	public void init()
	{
		
	}

	static void Log(object message)
	{
		Utils.Log("UnityAudio", message);
	}

	public void loadSong(MonoBehaviour behaviour, SongData songData, bool playOnLoaded, float position, Action callback)
	{
		// Only songs flagged as encrypted go through loading; for others the method returns at
		// once.
		if (songData.isEncrypted)
		{
			checkAudioSource(behaviour);

			string mp3 = songData.mp3;
			if (songData.fromDevice)
			{
				mp3 = "file://" + mp3;
			}
			else
			{
				if (songData.isLocalSong())
				{
					Log("loadLocalFile: " + mp3);

					// This path finishes before loadSong returns, so the callback runs
					// synchronously.
					audioSource.clip = Resources.Load<AudioClip>(mp3);
					isLoaded = true;

					if (playOnLoaded)
					{
						seekTo(position);
						play();
					}

					if (callback != null)
					{
						callback();
					}

					return;
				}
				else
				{
					// Downloaded songs are stored under persistent data as the song's mp3 name
					// plus ".mp3". The URL gets three slashes in the Windows editor and two
					// elsewhere.
					mp3 = Path.Combine(Application.persistentDataPath, songData.mp3) + ".mp3";

					if (Application.platform == RuntimePlatform.WindowsEditor)
					{
						mp3 = "file:///" + mp3;
					}
					else
					{
						mp3 = "file://" + mp3;
					}

					Log("loadSong: downloaded: " + mp3);
				}
			}

			loadLocalFile(behaviour, mp3, playOnLoaded, position, callback);
		}
	}

	void loadLocalFile(MonoBehaviour behaviour, string filePath, bool playOnLoaded, float position, Action callback)
	{
		behaviour.StartCoroutine(Utils.loadFromPath(filePath, delegate(WWW www)
		{
			// The clip is created as non-3D and streamed, in MPEG format.
			AudioClip clip = www.GetAudioClip(false, true, AudioType.MPEG);
			audioSource.clip = clip;
			isLoaded = true;

			if (playOnLoaded)
			{
				seekTo(position);
				play();
			}

			if (callback != null)
			{
				callback();
			}
		}));
	}

	void checkAudioSource(MonoBehaviour behaviour)
	{
		// The source is created once and reused for later songs.
		if (audioSource == null)
		{
			GameObject go = new GameObject("UnityAudio");
			go.transform.SetParent(behaviour.transform);

			audioSource = go.AddComponent<AudioSource>();
			audioSource.playOnAwake = false;
		}
	}

	public void pause()
	{
		if (isLoaded)
		{
			audioSource.Pause();
		}
	}

	public void play()
	{
		if (isLoaded)
		{
			// Playing restores full volume and cancels any running fade.
			setVolume(1f);
			audioSource.Play();
		}
	}

	public bool isPlaying()
	{
		return isLoaded && audioSource.isPlaying;
	}

	public void unPause()
	{
		if (isLoaded)
		{
			audioSource.UnPause();
		}
	}

	public void seekTo(float time)
	{
		if (isLoaded)
		{
			audioSource.time = time;
		}
	}

	public void setVolume(float volume)
	{
		if (isLoaded)
		{
			audioSource.volume = volume;
			didResetVolume = true;
		}
	}

	public void stop()
	{
		if (isLoaded && audioSource != null)
		{
			audioSource.Stop();
		}
	}

	public void unloadSong()
	{
		isLoaded = false;

		if (audioSource != null && audioSource.clip != null)
		{
			audioSource.clip.UnloadAudioData();
			audioSource.clip = null;
		}
	}

	public void fadeOutMusic(int time)
	{
		if (isLoaded)
		{
			// Example: fadeOutMusic(2) from volume 0.8 lowers it to 0 over 2 s. If play() runs
			// after 1 s, the volume jumps to 1 and the fade's remaining steps are ignored.
			didResetVolume = false;
			float volume = audioSource.volume;
			DOVirtual.Float(volume, 0, time, delegate (float v) {
				if (!didResetVolume)
				{
					audioSource.volume = v;
				}
			});
		}
	}

	public void resetVelocity()
	{
		if (isLoaded)
		{
			didResetVolume = true;
			audioSource.volume = 1f;
		}
	}

	public void setMusicSpeed(float percent)
	{
		if (isLoaded)
		{
			// Pitch scales speed and pitch together, so 0.5 plays at half speed and one octave
			// lower.
			audioSource.pitch = 1f * percent;
		}
	}

	public float currentTime()
	{
		if (isLoaded)
		{
			return audioSource.time;
		}
		else
		{
			return 0;
		}
	}
}
