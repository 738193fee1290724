/*
 * Loads a generic image into a UI Image with the same flow as the avatar loader: a cached file
 * under the persistent data path if present, otherwise the fallback sprite while a download action
 * waits on a static queue shared by every NetworkImage. There is no JSON step and no fallback
 * coroutine host, so each download runs on this component.
 */
using System;
using System.Collections;
using System.IO;
using QuaroNor;
using UnityEngine;
using UnityEngine.UI;
using DG;
using Random = System.Random;


[RequireComponent(typeof(Image))]
public class NetworkImage : MonoBehaviour {
    private NetworkImageData data;
    private Action onDownloadComplete;
    /// <summary>
    /// Separate from the avatar loader's queue, so the two kinds of download do not wait on each
    /// other.
    /// </summary>
    private static ActionQueue downloadQueue = new ActionQueue();


    public static void clearQueue() {
        downloadQueue.clear();
    }

    /// <summary>
    /// Gives onComplete the texture, or null on a request error, before encoding it as PNG and
    /// writing it to filePath.
    /// </summary>
    public static IEnumerator download(string url, string filePath, Action<Texture2D> onComplete) {
        print("start download image from url = " + url);
        WWW www = new WWW(url);
        yield return www;
        Texture2D tex = null;
        if (www.error == null) {
            tex = www.texture;
        }
        if (onComplete != null) {
            onComplete.Invoke(tex);
        }

        if (tex != null) {
            byte[] bytes = tex.EncodeToPNG();
            File.WriteAllBytes(filePath, bytes);
        }
    }

    public void load(NetworkImageData data) {
        this.data = data;
        if (data.url == null || data.filename == null) {
            loadAlternativeAvatar();
        } else {
            // A cached copy is shown without any request; a read or sprite error falls back to the
            // default image.
            if (Utils.doesFileExist(data.folder + data.filename)) {
                try {
                    print("load downloaded avatar");
                    loadFromTexture(loadTextureFromDownloadedFile());
                } catch {
                    print("load downloaded avatar error: load default avatar");
                    loadAlternativeAvatar();
                }
            } else {
                loadAlternativeAvatar();
                //download
                var action = new DelegateAction().delegateStart(onComplete => {
                    // Kept so the download's completion can hand the callback back once its
                    // coroutine ends.
                    onDownloadComplete = onComplete;
                    downloadAvatarFromNetwork(data.url);
                });
                downloadQueue.enqueue(action);
            }
        }
    }

    private void downloadAvatarFromNetwork(string url) {
        Utils.ensureFolderExists(data.folder);
        var absolutePath = Path.Combine(Application.persistentDataPath, data.folder + data.filename);
        // Started on this component, so the GameObject must be active when the queue runs this
        // action.
        StartCoroutine(download(url, absolutePath, (texture) => {
            if (texture != null) {
                print("download finished and succeed: " + absolutePath);
                loadFromTexture(texture);
            } else {
                print("download error");
            }

            // Called after both success and failure.
            if (onDownloadComplete != null) {
                onDownloadComplete();
            }
        }));
    }

    private void loadFromTexture(Texture2D texture) {
        GetComponent<Image>().sprite =
            Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
    }

    private Texture2D loadTextureFromDownloadedFile() {
        var absolutePath = Path.Combine(Application.persistentDataPath, data.folder + data.filename);
        var bytes = File.ReadAllBytes(absolutePath);
        // LoadImage resizes the 8x8 texture to the stored image's size.
        var tex = new Texture2D(8, 8);
        tex.LoadImage(bytes);
        return tex;
    }

    private void loadAlternativeAvatar() {
        // With no fallback path, the current sprite is left as it is.
        if (data.alterImagePath != null) {
            GetComponent<Image>().sprite = Resources.Load<Sprite>(data.alterImagePath);
        }
    }
}

public class NetworkImageData {
    public string url;
    public string folder;
    public string filename;
    public string alterImagePath;

    /// <summary>
    /// folder defaults to empty, so filename a.png is stored as persistentDataPath/a.png.
    /// </summary>
    public NetworkImageData(string url, string filename, string folder = "", string alterImagePath = null) {
        this.url = url;
        this.folder = folder;
        this.filename = filename;
        this.alterImagePath = alterImagePath;
    }
}
