/*
 * Runs the app's startup in the loading scene and then leaves it for gameplay or the song list.
 * Start does the platform constants, AppsFlyer and remote-config setup at once, then chains jobs
 * through startJob so each runs in its own frame, in a fixed order, before the next. The last job
 * hands off to enterGame. The language-file helpers compare server revisions with ones kept in
 * PlayerPrefs and download newer files into persistent storage.
 */
using System.IO;
using System.Collections.Generic;
using System;
using System.Collections;
using QuaroNor.TwistTheBall;
using UnityEngine;
using UnityEngine.SceneManagement;
using Lean.Localization;
using UnityEngine.UI;
using QuaroNor.Parse;

namespace QuaroNor.UI
{
    public class LoadingScene : MonoBehaviour
    {
        public Text progress;

        private float percent = 0;
        private String languageCode;
        private bool tokenSent;

        // Use this for initialization
        void Start()
        {
            Constant.initPlatformBaseConstants();
            initAppFlyer();
            initFirebaseMessaging();
            // The fetched callback is not part of the job chain below, so nothing here orders it
            // against initRemoteConfig.
            RemoteConfig.getInstance().init(onRemoteConfigFetched);
            // Order matters: initRemoteConfig walks SongData.songList, built by loadLocalData, and
            // enterGame runs only after every earlier job; the chain of seven jobs spans at least
            // seven frames.
            startJob(loadSound, () =>
            {
                startJob(loadLocalData, () =>
                {
                    startJob(initAds, () =>
                    {
                        startJob(initAnalytics, () =>
                        {
                            startJob(initFacebook, () =>
                            {
                                startJob(initRemoteConfig, () =>
                                {
                                    startJob(loadDataFromServer, enterGame);
                                });	
                            });
                        });
                    });
                });
                
            });
        }

        void initAppFlyer()
        {
            AppsFlyer.setIsDebug(Constant.DEBUG_MODE);
            AppsFlyer.setAppID(Constant.APP_ID);
            AppsFlyer.init(Constant.APPFLYER_KEY);
            AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");

            Dictionary<String, String> additionalCustomData = new Dictionary<String, String>();
        }

        void enterGame()
        {        	
        	// Both branches create the gradient background right after starting the scene load,
        	// which completes asynchronously.
        	if (Utils.isPlayInTheFirstTime())
        	{
        		playTheFirstSong();
                GradientController.createGradientBackground();
        	}
			else
			{
				loadSongbook();
                GradientController.createGradientBackground();
			}
        }

        void loadLocalData()
        {
            User.initializeMainUser();
            Device.initialize();
            IAPManager.loadProductsFromLocal();
            SongData.buildSongList();
            LanguageHelper.loadLanguageFileFromLocal();
            BallHelper.initialize();
            GameManagerSetting.init();
            initGraphicSetting();
            ThemeHelper.initTheme();
            User.main.countStars();
        }

        void initGraphicSetting()
        {
            // Defaults to level 2 when no value was saved.
            GameSystem.graphicLevel = PlayerPrefs.GetInt("graphic_level", 2);
        }

        void loadDataFromServer()
        {
            // enterGame follows one frame after this returns; nothing here waits for the server's
            // answers.
            ParseClient.getSongListFromServer();
            ParseClient.getIAPProducts();
            // The country code update is sent only from the detection callback.
            RegionHelper.detectCountry(GameSystem.instance, () =>
            {
                ParseClient.checkToUpdateCountryCode();
            });
            ParseClient.checkToUpdateFacebookId();
        }

        void initRemoteConfig()
        {
            foreach (SongData song in SongData.songList)
            {
                // Only local songs take a max duration from remote config; others keep theirs.
                if (song.isLocalSong())
                {
                    song.maxDuration = RemoteConfig.getInstance().getMaxDurationOfSong(song.songId);
                }
            }
        }

        void initFirebaseMessaging()
        {
        }

        void initFacebook()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
            }
        }

        void initAnalytics()
        {
            // Analytics is skipped only in the Windows editor; other editors still initialise it.
            if (Application.platform != RuntimePlatform.WindowsEditor)
            {
                RubyAnalytics.init();
            }
        }

        void startJob(Action job, Action callback)
        {
            StartCoroutine(jobExecuter(job, callback));
        }

        /// <summary>
        /// Runs the job synchronously, waits one frame, then continues the chain; if the job
        /// throws, the coroutine ends there and later jobs and enterGame never run.
        /// </summary>
        IEnumerator jobExecuter(Action job, Action callback)
        {
            job();
            yield return null;
            if (callback != null)
            {
                callback();
            }
        }

        void initAds()
        {
	        // The ads object is kept across scene loads, so it outlives this loading scene; an
	        // interstitial is requested at once.
	        GameObject obj = new GameObject("AdsManager");
	        AdsManager ads = obj.AddComponent<AdsManager>();
	        DontDestroyOnLoad(obj);
	        ads.requestInterstitial();
        }

        void onRemoteConfigFetched()
        {
            SoundManager.instance.checkToSwitchSoundImpl();

            SongData.checkToReorderSongs();
        }

        void checkUpdateLanguageFile()
        {
            // Milliseconds counted from DateTime ticks, so from year 1 in local time; with nothing
            // saved, the stored default "0" makes the first check compare against zero.
            long now = (long) (TimeSpan.FromTicks(DateTime.Now.Ticks).TotalMilliseconds);
            long lastTimeGetUpdate = Int64.Parse(PlayerPrefs.GetString(Constant.KEY_LAST_TIME_GET_LANGUAGE, "0"));
            if (now - lastTimeGetUpdate > Config.TIME_TO_GET_UPDATE_LANGUAGE)
            {
                updateLanguageFile();
            }
        }

        void updateLanguageFile()
        {
            ParseClient.getLanguageRevision((LanguageResponse languageResponse) =>
            {
	            try
	            {
		            for (int i = 0; i < languageResponse.result.Count; i ++)
		            {
                        String code = languageResponse.result[i].languageCode.ToUpper();
                        int revision = languageResponse.result[i].revision;
                        String url = languageResponse.result[i].file.url;
                        // Revisions are kept per upper-cased code, defaulting to 0, so any
                        // positive server revision is downloaded on a device that has none stored.
                        int currentRevision = PlayerPrefs.GetInt(Constant.KEY_REVISION_LANGUAGE + "_" + code, 0);
                        if (currentRevision < revision)
			            {
				            loadNewLanguageFile(code, url, revision);
			            }
		            }
                    // Reached only when every entry was processed without throwing; on an
                    // exception the time is not saved and the next check asks again.
                    long now = (long) (TimeSpan.FromTicks(DateTime.Now.Ticks).TotalMilliseconds);
	            	PlayerPrefs.SetString(Constant.KEY_LAST_TIME_GET_LANGUAGE, "" + now);
	            }
	            catch (Exception exc)
	            {
		            Debug.LogError("request language error: " + exc);
	            }
            });
        }

        void loadNewLanguageFile(String languageCode, String url, int revision)
        {

            string path = Application.persistentDataPath;

            string localFileName = languageCode.ToUpper() + ".txt";
            // Example: code "EN" is saved as EN.txt inside LOCALIZATION_FOLDER under
            // persistentDataPath.
            string filePath = Path.Combine(path, Path.Combine(Constant.LOCALIZATION_FOLDER , localFileName));

            GameSystem.instance.StartCoroutine(DownloadHelper.downloadTextFile(url, filePath, (String text) =>
            {
            	Log("loadNewLanguageFile complete: " + languageCode + ", file = " + filePath);
                // Only a saved file takes the server revision, so a failed download is fetched again at the
                // next check.
                if (text != null)
                {
                    PlayerPrefs.SetInt(Constant.KEY_REVISION_LANGUAGE + "_" + languageCode, revision);
                }

                // Case-sensitive against the upper-cased code; on a match the loader reloads that
                // language and makes it current, whether or not the download succeeded.
                if (languageCode.Equals(User.main.languageCode))
                {
                	Log("set current language: " + languageCode);

                    LeanLocalizationLoader.instance.LoadFromSource(languageCode);
                    LeanLocalization.CurrentLanguage = languageCode;
                }
            }));

            Log("loadNewFileLanguage " + languageCode + " " + url);
        }

        void HandleGetConversion(string jsonSerializedConversionData)
        {
            Log("jsonSerializedConversionData: " + jsonSerializedConversionData);
        }

        void onFacebookInitted()
        {
            Log("onFacebookInitted");
        }

        void playTheFirstSong()
        {
            for (int i = 0; i < SongData.songList.Count; i++)
            {
                SongData si = SongData.songList[i];
                // Picks the first song in list order that is not the END_LESS entry; if none
                // exists, no scene is loaded.
                if (!si.songId.Equals(SongData.END_LESS))
                {
                    GameManager.songData = si;
                    Log("load gameplay scene");
                    // Theme 0 loads TwistTheme1, any other value TwistTheme2.
                    SceneManager.LoadSceneAsync(GameSystem.currentTheme == 0 ? "TwistTheBall-PlatformJumper/Scene/TwistTheme1" : "TwistTheBall-PlatformJumper/Scene/TwistTheme2");
                    return;
                }
            }
        }

        void loadSongbook()
        {
            // The star count is recorded before the song list scene loads.
            Songbook.lastStars = User.main.stars;
            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/Songbook");
        }

        void loadSound()
        {
        }

        public void didReceiveConversionData(string conversionData)
        {
            Log("loadingScene:didReceiveConversionData" + conversionData);   
            // Hands the raw conversion string to analytics after logging it.
            RubyAnalytics.processConversionData(conversionData);         
        }

        public void didReceiveConversionDataWithError(string error)
        {
            Log("loadingScene: got conversion data error = " + error);   
        }

        public void onAppOpenAttribution(string validateResult)
        {
            Log("loadingScene: got onAppOpenAttribution  = " + validateResult);   
            
        }

        public void onAppOpenAttributionFailure(string error)
        {
            Log("loadingScene: got onAppOpenAttributionFailure error = " + error);
        }

        private static void Log (object message)
        {
            QuaroNor.Utils.Log ("LoadingScene", message);
        }
    }
}
