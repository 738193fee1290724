/*
 * Unity coroutines that wait for a WWW request to finish, then save the response under filePath
 * and report through a callback. They differ in order: the texture download hands the texture to
 * the caller before writing it, and the text download writes first and then calls back. The byte
 * downloads call back with true only after the write succeeds. A failed request never writes a
 * file.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class DownloadHelper {
	public delegate void OnComplete(bool isSuccess);
	public delegate void OnProgress(WWW www);
	public delegate void OnCompleteTexture(Texture texture);
	public delegate void OnCompleteString(string s);

	private static void Log(object message)
	{
		QuaroNor.Utils.Log("DownloadHelper", message);
	}

	/// <summary>
	/// The callback receives the texture, or null when the download fails or reading it throws. A
	/// non-null texture is then re-encoded as PNG and written to filePath. The parent folder is not
	/// created here.
	/// </summary>
	public static IEnumerator downloadTexture (string url, string filePath, OnCompleteTexture onComplete) {
		using WWW www = new WWW(url);
		yield return www;
		Texture2D texture = null;
		try {
			if(www.error == null) {
				texture = www.texture;
			}
		} catch {
			if(onComplete != null) {
				onComplete(null);
			}
			yield break;
		}
		if(onComplete != null) {
			onComplete(texture);
		}

		if(texture != null) {
			byte[] bytes;
			bytes = texture.EncodeToPNG();

			File.WriteAllBytes(filePath, bytes);
		}

	}

	public static IEnumerator downloadTextFile (string url, string filePath, OnCompleteString onComplete) {
		string parentFolder = Path.GetDirectoryName(filePath);
		// The parent folder is created before the request, so a write into a new directory does
		// not fail.
		QuaroNor.Utils.ensureFolderExists (parentFolder);

		using WWW www = new WWW(url);
		yield return www;
		// A failed request yields null, and the callback receives null in place of text.
		string data = www.error == null ? www.text : null;

		if(data != null) {
			File.WriteAllText(filePath, data);
		}

		try {
			if(onComplete != null) {
				onComplete(data);
			}
		} catch {
			if(onComplete != null) {
				onComplete(null);
			}
		}
	}

	public static IEnumerator download (string url, string filePath, OnComplete onComplete) {
		Log("download start:" + url);
		using WWW www = new WWW(url);
		yield return www;
		if (www.error != null)
		{
			Debug.LogError("Download error: " + www.error);
			if(onComplete != null) {
				onComplete(false);
			}
			yield break;
		}

		try {
			Log("Download complete to " + filePath);
			// No folder is created here, so a missing directory makes the write throw and the
			// callback gets false.
			File.WriteAllBytes(filePath, www.bytes);
		} catch {
			if(onComplete != null) {
				onComplete(false);
			}
			yield break;
		}
		if(onComplete != null) {
			onComplete(true);
		}
	}

	public static IEnumerator download (string url, string filePath, OnProgress onProgress, OnComplete onComplete) {
		Log("download start:" + url);

		// create folder

		string parentFolder = Path.GetDirectoryName(filePath);
		Log("parentFolder:" + parentFolder);

		QuaroNor.Utils.ensureFolderExists (parentFolder);

		// start download
		WWW www = new WWW(url);
		// onProgress is called once, before waiting, with the live request so the caller can poll
		// its progress. It is not null-checked and so must be supplied.
		onProgress(www);
		yield return www;
		if (www.error != null)
		{
			Debug.LogError("Download error: " + www.error);
			if(onComplete != null) {
				onComplete(false);
			}
			yield break;
		}
		try {
			Log("Download complete to " + filePath);
			File.WriteAllBytes(filePath, www.bytes);
		} catch {
			if(onComplete != null) {
				onComplete(false);
			}
			yield break;
		}
		if(onComplete != null) {
			onComplete(true);
		}
	}

}
