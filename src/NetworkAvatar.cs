/*
 * Shows a user's avatar on a UI Image. If a copy is cached under the persistent data path it is
 * used; otherwise a bundled fallback sprite is shown while a download action waits on a queue
 * shared by every instance. For Google users, the queued action first fetches JSON and resolves it
 * to an image URL through findGoogleAvatarUrl. The queue's callback is kept in onDownloadComplete
 * and runs at most once, either when the attempt ends or from cancelLoad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuaroNor;
using UnityEngine;
using UnityEngine.UI;
using Pathfinding.Serialization.JsonFx;
using Random = System.Random;

[RequireComponent(typeof(Image))]
public class NetworkAvatar : MonoBehaviour {
    /// <summary>
    /// JsonFx fills these by field name, so the names must match the JSON keys; only each photo's
    /// url, primary flag and source type are read.
    /// </summary>
    public class GoogleApiResponse {
        public class GPhoto {
            public string url;
            public Metadata metadata;
        }

        public class Metadata {
            public Source source;
            public bool primary;
        }

        public class Source {
            public string type;
            public string id;
        }

        public string resourceName;
        public string etag;
        public List<GPhoto> photos;
    }

    private AvatarUIData data;
    /// <summary>
    /// Callback handed over by the queue for the current attempt; it is cleared before each call.
    /// </summary>
    private Action onDownloadComplete;
    /// <summary>
    /// Fallback host for coroutines when this GameObject is inactive in the hierarchy, since Unity
    /// cannot start a coroutine on an inactive object.
    /// </summary>
    internal MonoBehaviour monoBehaviour;

    private static ActionQueue downloadQueue = new ActionQueue();

    public static void clearQueue() {
        downloadQueue.clear();
    }

    /// <summary>
    /// Hands onComplete the texture, or null on any request error, and only afterwards writes it as
    /// PNG to filePath, so the callback runs before the cache file exists.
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

    public static IEnumerator fetchAvatarUrl(string apiUrl, Action<string> onUrlFetched) {
        var www = new WWW(apiUrl);
        yield return www;
        try {
            var response = JsonReader.Deserialize<GoogleApiResponse>(www.text);
            var url = findGoogleAvatarUrl(response);
            if (!string.IsNullOrEmpty(url)) {
                // Every s100 in the URL becomes s120; a URL without it passes through unchanged.
                var hqUrl = url.Replace("s100", "s120");
                print("fetch url succeed: " + hqUrl);
                onUrlFetched(hqUrl);
            } else {
                onUrlFetched(null);
                
            }
        } catch (Exception e1) {
            Debug.LogWarning("fetch url error: " + e1);
            print("response text = " + www.text);
            onUrlFetched(null);
        }
    }

    /// <summary>
    /// Only PROFILE photos count: the first primary one wins at once, otherwise the first
    /// non-primary one, otherwise null. For example, [PROFILE A, CONTACT B, PROFILE primary C]
    /// gives C, and the same list without C gives A. A photo with null metadata throws, and
    /// fetchAvatarUrl catches that.
    /// </summary>
    private static String findGoogleAvatarUrl(GoogleApiResponse response) {
        var availablePhoto = new List<string>();
        if (response.photos != null && response.photos.Count > 0) {
            foreach (var photo in response.photos) {
                if (photo.metadata.source.type.Equals("PROFILE")) {
                    if (photo.metadata.primary) {
                        //ưu tiên ảnh này nhất
                        return photo.url;
                    } else {
                        availablePhoto.Add(photo.url);
                    }
                }
            }

            if (availablePhoto.Count > 0) {
                return availablePhoto[0];
            } else {
                return null;
            }
        } else {
            return null;
        }
    }

    public void load(AvatarUIData data) {
        this.data = data;
        // Without both a URL and a filename there is nothing to fetch or cache.
        if (data.url == null || data.filename == null) {
            loadAlternativeAvatar();
        } else {
            // A cached copy needs no request; any read or sprite error shows the fallback instead.
            if (Utils.doesFileExist(data.folder + data.filename)) {
                try {
                    loadFromTexture(loadTextureFromDownloadedFile());
                } catch {
                    print("load downloaded avatar error: load default avatar");
                    loadAlternativeAvatar();
                }
            } else {
                loadAlternativeAvatar();
                //download
                var action = new DelegateAction().delegateStart(onComplete => {
                    onDownloadComplete = onComplete;
                    if (data.fromGoogle) {
                        //fetch url;
                        MonoBehaviour monoBehaviourReference = this;
                        if (!this.gameObject.activeInHierarchy && monoBehaviour != null) {
                            monoBehaviourReference = monoBehaviour;
                        }
                        // Here data.url returns JSON rather than an image; a null result ends the
                        // attempt without a download.
                        monoBehaviourReference.StartCoroutine(fetchAvatarUrl(data.url, (realUrl) => {
                            if (realUrl != null) {
                                downloadAvatarFromNetwork(realUrl);
                            } else if (onDownloadComplete != null) {
                                onDownloadComplete = null;
                                onComplete();
                            }
                        }));
                    } else {
                        downloadAvatarFromNetwork(data.url);
                    }
                });
                downloadQueue.enqueue(action);
            }
        }
    }

    /// <summary>
    /// Only stops coroutines started on this component; ones started on the fallback monoBehaviour
    /// keep running. A download of this component that holds the shared queue gives its place to
    /// the next one.
    /// </summary>
    public void cancelLoad() {
        StopAllCoroutines();
        if (onDownloadComplete != null) {
            // Cleared before the call, so a download still running on the fallback host finds null
            // when it finishes and does not run the callback again.
            Action onComplete = onDownloadComplete;
            onDownloadComplete = null;
            onComplete();
        }
    }

    private void downloadAvatarFromNetwork(string url) {
        Utils.ensureFolderExists(data.folder);
        var absolutePath = Path.Combine(Application.persistentDataPath, data.folder + data.filename);
        MonoBehaviour monoBehaviourReference = this;
        if (!this.gameObject.activeInHierarchy && monoBehaviour != null) {
            monoBehaviourReference = monoBehaviour;
        }
        monoBehaviourReference.StartCoroutine(download(url, absolutePath, (texture) => {
            // Errors are only logged, and the fallback sprite set earlier stays in place.
            if (texture != null) {
                try {
                    loadFromTexture(texture);
                } catch (Exception e1) {
                    Debug.LogError(e1.ToString());
                }
            } else {
                Debug.LogError("download avatar error");
            }

            if (onDownloadComplete != null) {
                Action onComplete = onDownloadComplete;
                onDownloadComplete = null;
                onComplete();
            }
        }));
    }

    private void loadFromTexture(Texture2D texture) {
        GetComponent<Image>().sprite =
            Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
    }

    /// <summary>
    /// LoadImage replaces the 8x8 size with the stored image's size; a missing file makes
    /// ReadAllBytes throw, which load catches.
    /// </summary>
    private Texture2D loadTextureFromDownloadedFile() {
        var absolutePath = Path.Combine(Application.persistentDataPath, data.folder + data.filename);
        var bytes = File.ReadAllBytes(absolutePath);
        var tex = new Texture2D(8, 8);
        tex.LoadImage(bytes);
        return tex;
    }

    private void loadAlternativeAvatar() {
        if (data.alternativeImagePath != null) {
            GetComponent<Image>().sprite = Resources.Load<Sprite>(data.alternativeImagePath);
        }
    }
}

public class AvatarUIData {
    /// <summary>
    /// Built once, on first use of AvatarUIData, so RemoteConfig must already hold the image URL by
    /// then.
    /// </summary>
    public static readonly string GOOGLE_URL =
        RemoteConfig.getInstance().getImageURL() + "google/{0}";

    public static readonly string FACEBOOK_URL = RemoteConfig.getInstance().getImageURL() + "facebook/{0}";

    public string url;
    public string folder;
    public string filename;
    public string alternativeImagePath;
    public bool fromGoogle;

    /// <summary>
    /// Google uid 42 gives url base plus google/42, filename 42_avatars.jpg and fromGoogle true; a
    /// Facebook user gets the same filename with the facebook path. Other users keep url and
    /// filename null, so load shows only avatar_default.
    /// </summary>
    public static AvatarUIData fromUser(User user) {
        var data = new AvatarUIData();
        data.alternativeImagePath = "avatar_default";
        data.folder = "avatars/";
        if (user.isGoogleUser()) {
            data.url = string.Format(GOOGLE_URL, user.providerUid);
            data.filename = user.providerUid + "_avatars.jpg";
            data.fromGoogle = true;
        } else if (user.isFacebookUser()) {
            data.url = string.Format(FACEBOOK_URL, user.providerUid);
            data.filename = user.providerUid + "_avatars.jpg";
        }

        return data;
    }
}
