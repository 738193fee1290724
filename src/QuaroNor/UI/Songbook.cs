/*
 * Runs the song list menu. Awake fills a scrolling list with one row per song, skipping the
 * endless entry, and Start slides the avatar, diamond, list and footer groups in with DOTween
 * tweens before it queues the popups for the visit: daily reward, newly unlocked songs, rate
 * dialog, new songs and a pending notification. Each way out of the menu runs a disappearance
 * effect whose callback loads the target scene additively, and isAnimating blocks other buttons
 * while that runs. A one-second coroutine raises onCountdown for rows that are locked or in a
 * timed unlock. The static lastStars, saved in OnDisable, is compared with the user's current
 * stars to find songs unlocked since the last visit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using QuaroNor.Parse;

namespace QuaroNor.UI
{
    /// <summary>
    /// Registers itself for back presses and game events in OnEnable and removes itself in
    /// OnDisable, so it gets callbacks only while enabled.
    /// </summary>
    public class Songbook : MonoBehaviour, BackPressListener, TapBattle.EventListener<TapBattle.GameEvent>
    {
        /// <summary>
        /// Star count saved when the menu was last disabled. A song counts as newly unlocked when
        /// its threshold is above this and at most the current stars. With lastStars 10 and 14
        /// stars, a song needing 12 counts, but songs needing 10 or 15 do not.
        /// </summary>
        public static int lastStars = 0;
        /// <summary>
        /// Static, so it keeps its value across loads of this scene. Start calls showCrossAds only
        /// while it is false, and showCrossAds only sets it to true.
        /// </summary>
        private static bool crossAdIsShown;

        /// <summary>
        /// Content of the list. Its children are the song rows plus the login, challenge, rate and
        /// last items, and its parent is the transform that slides in and out.
        /// </summary>
        public Transform verticleGroup;
        public GameObject menuRoot;
        public GameObject itemLogin;
        public GameObject itemRate;
        /// <summary>
        /// Row already in the scene. addItemSong reuses it for the first song instead of
        /// instantiating one, and reloadSongList never destroys it.
        /// </summary>
        public GameObject firstItemSong;
        public GameObject prefabItemSong;
        public ItemNextSong itemNextSong;
        /// <summary>
        /// Kept as the last child after rows are added, and scrollToSong measures a row's distance
        /// from it.
        /// </summary>
        public Transform lastItem;
        public Image topGradient;
        public GameObject itemChallengeTop;
        public GameObject itemChallenge;

        public GameObject avatarGroup;
        public GameObject diamondGroup;
        public GameObject footerGroup;
        public UserInfoGroupDirector userInfo;

        public CanvasGroup giftBoxButton;

        /// <summary>
        /// Set to true by every navigation button and by both disappearance effects. While it is
        /// true those buttons return at once, which stops a second tap from starting a second
        /// transition.
        /// </summary>
        internal bool isAnimating;

        /// <summary>
        /// Local Y of the list content before any scrolling. onScrollListener measures how far the
        /// list has scrolled from this value.
        /// </summary>
        float originVerticleGroupPosY;
        /// <summary>
        /// The list's on-screen and off-screen positions and the off-screen positions of the other
        /// groups. All are set in setupAppearanceValues before any tween uses them.
        /// </summary>
        float listviewPosYIn;
        float listviewPosYOut;
        float avatarGroupPosXOut;
        float diamondGroupPosXOut;
        float footerGroupPosYOut;
        /// <summary>
        /// Last gradient alpha set by scrolling. fadeInTopGradient fades back to this value, so on
        /// return the gradient matches the scroll position.
        /// </summary>
        float topGradientAlpha;
        /// <summary>
        /// True while the menu is the active screen. When false, scroll events leave the gradient
        /// alone and the popups after the appearance effect are skipped.
        /// </summary>
        bool isFocus;
        Action downloadCallback;

        /// <summary>
        /// When the appearance effect ends while showingAds is true, previewing is only recorded
        /// here and not resumed.
        /// </summary>
        bool isPreviewingBeforeAds;
        bool showingAds;

        /// <summary>
        /// Raised once a second by startCountdownTimer. Rows subscribe in addItemSong and
        /// focusToSong, and reloadSongList clears it before new rows subscribe.
        /// </summary>
        internal event Action onCountdown;

        /// <summary>
        /// Handle kept so reloadSongList can stop the running timer before addItemSong starts
        /// another. Without that, two timers would each raise onCountdown every second.
        /// </summary>
        Coroutine countDownCoroutine;

        /// <summary>
        /// True from Awake until the first call to resumePreviewing, which then starts a preview of
        /// the next-song card because there is no paused preview to resume yet.
        /// </summary>
        bool openFromAwake = false;


        /// <summary>
        /// Sends the message through the shared logger under the "Songbook" tag.
        /// </summary>
        static void Log(object message)
        {
            Utils.Log("Songbook", message);
        }

        /// <summary>
        /// The login and challenge rows must be set before addItemSong, because addItemSong checks
        /// whether they are active to decide if the first song reuses firstItemSong.
        /// </summary>
        void Awake()
        {
            GameSystem.currentScene = "Songbook";

            // Resets the global unlock type and clears any selected song, so nothing from a
            // previous game carries into this visit.
            SongHelper.currentUnlockedType = "default";
            GameManager.songData = null;

            setupItemLoginNChallenge();
            addItemSong();

            // The rows were just appended, so the rate item and then lastItem are moved to the end
            // to stay below them, with lastItem last.
            itemRate.transform.SetAsLastSibling();
            itemRate.SetActive(false);
            lastItem.SetAsLastSibling();
            SoundManager.instance.unloadSoundMp3();
            userInfo.setUser(User.main);
            openFromAwake = true;
            disableUnlimitContinueForFree();
            // The gift box button shows only while the user has at least one gift box.
            giftBoxButton.gameObject.SetActive(User.main.giftboxes > 0);
        }

        /// <summary>
        /// Moves the "unlimit_continue_for_free" preference from 1 to 2 and leaves values 0 and 2
        /// as they are. PlayerPrefs.Save writes the change to disk at once instead of waiting for
        /// the app to quit.
        /// </summary>
        private void disableUnlimitContinueForFree()
        {
            if (PlayerPrefs.GetInt("unlimit_continue_for_free", 0) == 1)
            {
                PlayerPrefs.SetInt("unlimit_continue_for_free", 2);
                PlayerPrefs.Save();
            }
        }
        /// <summary>
        /// Parses "name;key1@value1,key2@value2" into one analytics event with up to two
        /// parameters. For example, "level_end;song@abc,stars@3" logs level_end with song=abc and
        /// stars=3. Pairs after the second are ignored, and an empty or missing name logs nothing.
        /// </summary>
        public void OnLogEvent(string eventParam)
        {
            var events = eventParam.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            if (events.Length > 0)
            {
                var eventName = events[0];
                var param1Key = string.Empty;
                var param1Value = string.Empty;
                var param2Key = string.Empty;
                var param2Value = string.Empty;
                if (events.Length > 1)
                {
                    var pars = events[1].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    if (pars.Length > 0)
                    {
                        var p = pars[0].Split(new string[] { "@" }, StringSplitOptions.RemoveEmptyEntries);
                        // RemoveEmptyEntries makes "song@" split into one part, so a pair with an
                        // empty side fails this check and is dropped. "a@b@c" splits into three
                        // parts and keeps a and b.
                        if (p.Length >= 2 && !string.IsNullOrEmpty(p[0]) && !string.IsNullOrEmpty(p[1]))
                        {
                            param1Key = p[0];
                            param1Value = p[1];
                        }
                    }
                    if (pars.Length > 1)
                    {
                        var p = pars[1].Split(new string[] { "@" }, StringSplitOptions.RemoveEmptyEntries);
                        if (p.Length >= 2 && !string.IsNullOrEmpty(p[0]) && !string.IsNullOrEmpty(p[1]))
                        {
                            param2Key = p[0];
                            param2Value = p[1];
                        }
                    }

                }

                if (!string.IsNullOrEmpty(eventName))
                {
                    // The overload is chosen from the first key. A valid second pair behind an
                    // empty or dropped first pair is not logged.
                    if (string.IsNullOrEmpty(param1Key))
                    {
                        LogEvent(eventName);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(param2Key))
                        {
                            LogEvent(eventName, param1Key, param1Value);
                        }
                        else
                        {
                            LogEvent(eventName, param1Key, param1Value, param2Key, param2Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards to the analytics call. Keys and values that were not supplied are passed as
        /// null.
        /// </summary>
        private void LogEvent(string eventName, string key1 = null, string value1 = null, string key2 = null, string value2 = null)
        {
            RubyAnalytics.logEventActionLabel(eventName, key1, value1, key2, value2);
        }
        
        public void showCrossAds()
        {
            crossAdIsShown = true;
        }

        void Start()
        {
            // Off-screen positions must be computed and applied before the appearance tweens
            // start, because those tweens move from the off-screen positions to zero.
            setupAppearanceValues();
            startAppearanceEffect(() => {
                onAppearanceEffectCompleted();
            });
            // Chooses the song shown in the next-song card while the menu animates in.
            setupAvailableSongsToPreview();
            // The avatar image is given GameSystem.instance as its MonoBehaviour rather than this
            // component.
            userInfo.avatarImage.monoBehaviour = GameSystem.instance;
            if (!crossAdIsShown)
            {
                showCrossAds();
            }
        }

        /// <summary>
        /// Works out where each group sits while hidden. The avatar goes half a width left, the
        /// diamond half a width right, the list a screen height plus 5 below its resting Y, and the
        /// footer 300 down. With listviewPosYIn 0 and matchedHeightHeight 1920, the list waits at
        /// -1925.
        /// </summary>
        void setupAppearanceValues()
        {
            avatarGroupPosXOut = -0.5f * Device.expandedWidth;
            diamondGroupPosXOut = 0.5f * Device.expandedWidth;
            // Read before any scrolling, so this is the content's resting Y.
            originVerticleGroupPosY = verticleGroup.localPosition.y;
            listviewPosYIn = verticleGroup.parent.localPosition.y;
            listviewPosYOut = listviewPosYIn - Device.matchedHeightHeight - 5f;
            footerGroupPosYOut = -300;
            footerGroup.transform.GetChild(0).localPosition = Vector3.up * footerGroupPosYOut;
            setDisappeared();
        }

        /// <summary>
        /// Places every group at its hidden position at once, without tweens, so the next
        /// appearance effect starts from off-screen.
        /// </summary>
        void setDisappeared()
        {
            diamondGroup.transform.GetChild(0).localPosition = Vector3.right * diamondGroupPosXOut;
            diamondGroup.SetActive(false);
            setDisappearedExceptDiamondGroup();
        }

        /// <summary>
        /// Same as setDisappeared but leaves the diamond group where it is.
        /// disappearExceptDiamondGroup calls it so the next appearance effect starts from the
        /// hidden positions while the diamond count stays on screen.
        /// </summary>
        void setDisappearedExceptDiamondGroup()
        {
            avatarGroup.transform.GetChild(0).localPosition = Vector3.right * avatarGroupPosXOut;
            avatarGroup.SetActive(false);
            var pos = verticleGroup.parent.localPosition;
            pos.y = listviewPosYOut;
            verticleGroup.parent.localPosition = pos;
            footerGroup.SetActive(false);
            itemNextSong.setDisappeared();
            topGradient.color = Utils.setAlpha(Color.white, 0);
        }

        /// <summary>
        /// The avatar and diamond groups and the gift box start at once. The footer, gradient and
        /// next-song zoom start only after the list lands, and the notification badges zoom after
        /// the footer. isAnimating is cleared only when the next-song zoom ends.
        /// </summary>
        public void startAppearanceEffect(TweenCallback onComplete = null)
        {
            isFocus = true;
            GameSystem.currentScene = "Songbook";
            AchievementNotification.setInvisible();
            DailyRewardNotification.setInvisible();
            // The disappearance effects fade the list to 0, so alpha is set back to 1 before it
            // slides in again.
            verticleGroup.GetComponent<CanvasGroup>().alpha = 1;
            moveInAvatarNDiamondGroup(null);
            fadeInGiftBoxButton();
            moveInListviewOfSong(() =>
            {
                moveInFooterGroup(() =>
                {
                    AchievementNotification.zoomIn();
                    DailyRewardNotification.zoomIn();
                });
                fadeInTopGradient();
                itemNextSong.zoomIn(() =>
                {
                    isAnimating = false;
                    // Preview resumes only when music is on (default 1), no ads are showing, no
                    // unlocked-song popup is due and the app was not opened from a notification.
                    // The unlocked-song popup resumes previewing itself when dismissed.
                    if (PlayerPrefs.GetInt("music_setting", 1) == 1)
                    {
                        if (showingAds)
                        {
                            isPreviewingBeforeAds = true;
                        }
                        else if (!canShowPopupNewUnlockedSong() && !GameSystem.openFromOneSignalNotification)
                        {
                            resumePreviewing();
                        }
                    }
                    // The callback runs after the preview decision, so the popup chain in
                    // onAppearanceEffectCompleted starts with preview state already set.
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
            });
        }

        /// <summary>
        /// With no gift boxes the button is left as it is. Awake has already hidden it in that
        /// case.
        /// </summary>
        void fadeInGiftBoxButton()
        {
            if (User.main.giftboxes > 0)
            {
                giftBoxButton.gameObject.SetActive(true);
                giftBoxButton.DOFade(1f, 0.3f);
            }
        }

        /// <summary>
        /// The button is deactivated only after the fade ends, so it fades visibly, and a hidden
        /// button is not faded again.
        /// </summary>
        void fadeOutGiftBoxButton()
        {
            if (giftBoxButton.gameObject.activeSelf)
            {
                giftBoxButton.DOFade(0f, 0.3f).OnComplete(()=>
                {
                    giftBoxButton.gameObject.SetActive(false);
                });
            }
        }

        /// <summary>
        /// On the first call after Awake nothing has been paused yet, so the next-song card plays
        /// its preview, and only if the song is downloaded. openFromAwake is cleared either way, so
        /// every later call resumes the shared previewer.
        /// </summary>
        void resumePreviewing()
        {
            if (openFromAwake)
            {
                openFromAwake = false;
                if (itemNextSong.isTheSongDownloaded())
                    itemNextSong.previewTheSong(null);
            }
            else
                SongPreviewer.instance.resume();
        }

        /// <summary>
        /// Both groups are activated first because setDisappeared deactivated them. Both tweens
        /// last 0.3s, so the callback, attached only to the diamond tween, fires when both have
        /// landed.
        /// </summary>
        void moveInAvatarNDiamondGroup(TweenCallback onComplete)
        {
            avatarGroup.SetActive(true);
            diamondGroup.SetActive(true);
            
            avatarGroup.transform.GetChild(0).DOLocalMoveX(0f, 0.3f);
            diamondGroup.transform.GetChild(0).DOLocalMoveX(0f, 0.3f).OnComplete(onComplete);
        }

        /// <summary>
        /// Moves the list's parent, not the content, so the list's scroll position is kept.
        /// </summary>
        void moveInListviewOfSong(TweenCallback onComplete)
        {
            verticleGroup.parent.DOLocalMoveY(listviewPosYIn, 0.35f).OnComplete(onComplete);
        }

        void moveInFooterGroup(TweenCallback onComplete)
        {
            footerGroup.SetActive(true);
            footerGroup.transform.GetChild(0).DOLocalMoveY(0f, 0.3f).OnComplete(onComplete);
        }

        void fadeInTopGradient()
        {
            topGradient.DOFade(topGradientAlpha, 0.3f);
        }

        /// <summary>
        /// Returns if the user left before the tweens finished. A launch from a notification goes
        /// straight to the challenge and skips every popup. Otherwise popups are queued in order:
        /// daily reward, unlocked songs or the free shop intro, rate dialog, new songs, then the
        /// pending notification.
        /// </summary>
        void onAppearanceEffectCompleted()
        {
            if(!isFocus) {
                return;
            }
         
            if(GameSystem.openFromOneSignalNotification) {
                // Only this visit: later visits of the song list are not launches from the notification.
                GameSystem.openFromOneSignalNotification = false;
                PlayerPrefs.DeleteKey("challenge_remaining_time_cloud");
                onClickButtonChallenge();
                return;
            }
            if(DailyRewardScene.hasDailyReward()) {
                showPopupDailyReward();
            }
            var hasJustReachNewUnlockedSong = canShowPopupNewUnlockedSong();
            if (hasJustReachNewUnlockedSong)
            {
                showPopupNewUnlockedSong();
            }
            else
            {
                checkToShowFreeShopIntro();
            }
            if (RateUsManager.getInstance().needShowRateDialog()) {
                PopupQueue.enqueue(RateUsManager.getInstance());
            }
            //new song
            if (!hasJustReachNewUnlockedSong && GameSystem.pendingNotifications.Count == 0 && GameSystem.instance.pendingNewSongs.Count != 0)
            {
                enqueuePopupNewSong();
            }
            processNotification();
        }

        /// <summary>
        /// Wraps the popup so PopupQueue decides when it shows. The pending new songs are cleared
        /// only when the popup is dismissed, and changeTitle is passed as true.
        /// </summary>
        void enqueuePopupNewSong()
        {
            var popup = new DelegatePopup().delegateShow((onDismiss) =>
            {
                StartCoroutine(showNewSongs(GameSystem.instance.pendingNewSongs, () =>
                {
                    GameSystem.instance.pendingNewSongs.Clear();
                    onDismiss();
                }, true));
            });
            PopupQueue.enqueue(popup);
        }

        /// <summary>
        /// Needs the stars to have grown since lastStars and at least one star song in the new
        /// range. lastStars starts at 0, so on first launch every star song needing from 1 up to
        /// the current stars counts.
        /// </summary>
        bool canShowPopupNewUnlockedSong()
        {
            return User.main.stars > lastStars && getNewUnlockedSongs().Count > 0;
        }

        /// <summary>
        /// Hides every group at once. Only the 0.2s fade of the list raises the callback, and the
        /// other 0.2s tweens end together with it. isAnimating is cleared before the callback,
        /// which is usually where the caller loads the next scene.
        /// </summary>
        public void startDisappearanceEffect(TweenCallback onComplete)
        {
            isAnimating = true;
            isFocus = false;
            moveOutFooterGroup(null);
            fadeOutTopGradient();
            fadeOutGiftBoxButton();
            moveOutAvatarGroup(null);
            moveOutDiamondGroup(null);
            verticleGroup.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetEase(Ease.OutSine).OnComplete(() =>
            {
                isAnimating = false;
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        /// <summary>
        /// Differs from startDisappearanceEffect in two ways: the diamond group stays on screen,
        /// and the next-song card zooms out here.
        /// </summary>
        public void startDisappearanceEffectExceptDiamondGroup(TweenCallback onComplete)
        {
            isAnimating = true;
            isFocus = false;
            moveOutFooterGroup(null);
            fadeOutTopGradient();
            itemNextSong.zoomOut(() => { });
            moveOutAvatarGroup(null);
            fadeOutGiftBoxButton();

            verticleGroup.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetEase(Ease.OutSine).OnComplete(() =>
            {
                isAnimating = false;
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        /// <summary>
        /// The footer is deactivated only after it has slid out, so it animates before it vanishes.
        /// </summary>
        void moveOutFooterGroup(TweenCallback onComplete)
        {
            footerGroup.transform.GetChild(0).DOLocalMoveY(footerGroupPosYOut, 0.2f).OnComplete(() =>
            {
                footerGroup.SetActive(false);
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        void fadeOutTopGradient()
        {
            topGradient.DOFade(0, 0.2f);
        }

        /// <summary>
        /// Moves the list's parent back down to its off-screen Y, in the same way
        /// moveInListviewOfSong moved it up.
        /// </summary>
        void moveOutListviewOfSong(TweenCallback onComplete)
        {
            verticleGroup.parent.DOLocalMoveY(listviewPosYOut, 0.2f).OnComplete(onComplete);
        }

        void moveOutAvatarGroup(TweenCallback onComplete)
        {
            avatarGroup.transform.GetChild(0).DOLocalMoveX(avatarGroupPosXOut, 0.2f).OnComplete(() =>
            {
                avatarGroup.SetActive(false);
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        /// <summary>
        /// Public, so a screen opened while the diamond group stayed visible can hide it later.
        /// </summary>
        public void moveOutDiamondGroup(TweenCallback onComplete)
        {
            diamondGroup.transform.GetChild(0).DOLocalMoveX(diamondGroupPosXOut, 0.2f).OnComplete(() =>
            {
                diamondGroup.SetActive(false);
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        /// <summary>
        /// Stops the preview and fades out. It runs the caller's callback first, so the next scene
        /// can start loading, and then unloads this scene one second later. The last argument to
        /// DelayedCall makes that delay ignore Time.timeScale.
        /// </summary>
        internal void disappearNDestroy(Action onComplete)
        {
            SongPreviewer.instance.stop();
            startDisappearanceEffect(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                DOVirtual.DelayedCall(1, delegate ()
                {
                    SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/Songbook");
                }
                , true);
            });
        }

        /// <summary>
        /// After the fade, the groups are placed at their hidden positions at once, so returning to
        /// the menu animates them in again.
        /// </summary>
        internal void disappearExceptDiamondGroup(Action onComplete)
        {
            SongPreviewer.instance.stop();
            startDisappearanceEffectExceptDiamondGroup(() =>
            {
                setDisappearedExceptDiamondGroup();
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        /// <summary>
        /// Prefers the first unplayed, unlocked song. Otherwise it takes the unlocked songs (star
        /// songs within reach and ads songs already watched) and picks the one with the fewest best
        /// stars. With best stars A=3 and B=1, B is chosen. List.Sort is not stable, so the order
        /// among ties is not fixed.
        /// </summary>
        void setupAvailableSongsToPreview()
        {
            SongData songData = findUnplayedSong();
            if (null == songData)
            {
                List<SongData> songs = new List<SongData>();
                for (int i = 0; i < SongData.songList.Count; i++)
                {
                    SongData song = SongData.songList[i];
                    // Skip the endless song
                    if (song.songId.Equals(SongData.END_LESS))
                    {
                        continue;
                    } else if (song.type.Equals("ads")) {
                        if (SongHelper.isUnlockedByWatchingAds(song.songId)) {
                            songs.Add(song);
                        }
                    } else if (!song.type.Equals("ads") && song.starsToUnlock <= User.main.stars) {
                        songs.Add(song);
                    }
                }
                if (songs.Count > 0) {
                    songs.Sort((SongData songA, SongData songB) =>
                    {
                        int bestStarsA = Score.loadBestStars(songA.file);
                        int bestStarsB = Score.loadBestStars(songB.file);
                        return bestStarsA.CompareTo(bestStarsB);
                    });
                    songData = songs[0];
                }
                else
                {
                    Debug.LogError("Cannot find available song to preview, set the first song in songlist to preview");
                    songData = SongData.songList[1];
                }
            }
            Log("song to preview = " + songData.file);
            itemNextSong.setData(songData);
        }

        /// <summary>
        /// Walks songList in order. An ads song must have been unlocked by watching, the endless
        /// song is skipped, and the star threshold applies to every type here, ads songs included.
        /// A best score of 0 counts as never played.
        /// </summary>
        SongData findUnplayedSong()
        {
            for (int i = 0; i < SongData.songList.Count; i++)
            {
                SongData songData = SongData.songList[i];
                if (songData.type.Equals("ads"))
                {
                    if (!SongHelper.isUnlockedByWatchingAds(songData.songId))
                    {
                        continue;
                    }
                }
                // Skip the endless song
                if (songData.songId.Equals(SongData.END_LESS))
                {
                    continue;
                }
                if (songData.starsToUnlock <= User.main.stars)
                {
                    int bestScore = Score.loadBestScore(songData.file);
                    if (bestScore == 0)
                        return songData;
                }
            }
            return null;
        }

        /// <summary>
        /// Alpha is the scroll distance over 300, clamped to 0..1. A scroll of 150 up from the
        /// resting Y gives 0.5, 450 gives 1, and anything below the resting Y gives 0. The value is
        /// stored so fadeInTopGradient can restore it.
        /// </summary>
        public void onScrollListener(Vector2 position)
        {
            if (!isFocus)
                return;
            float alpha = Mathf.Clamp01((verticleGroup.localPosition.y - originVerticleGroupPosY) / 300);
            topGradientAlpha = alpha;
            topGradient.color = Utils.setAlpha(Color.white, alpha);
        }

        /// <summary>
        /// Every path here hides the login and both challenge rows, so addItemSong can reuse
        /// firstItemSong for the first song.
        /// </summary>
        void setupItemLoginNChallenge()
        {
            var remoteConfigOn = RemoteConfig.getInstance().getConfigChallengeEnabled();
            var challengeRemainingTimeLocal = long.TryParse(PlayerPrefs.GetString("challenge_remaining_time_cloud", null), out long parsedLocalTime);
            if (!remoteConfigOn)
            {
                var cacheDataCurrent = ChallengeHelper.getCachedChallengeData();
                if (cacheDataCurrent != null)
                {
                    var myRecord = cacheDataCurrent.myRecord;
                }
            }
            if (!User.isSignedIn()) {
                itemLogin.SetActive(false);
                itemChallenge.SetActive(false);
                itemChallengeTop.SetActive(false);
            } else {
                itemLogin.SetActive(false);
                itemChallenge.SetActive(false);
                itemChallengeTop.SetActive(false);
            }
        }

        /// <summary>
        /// Builds one row per song except the endless song, whose fixed row in the scene is given
        /// its own data first. Rows that are not yet unlocked, or are in a 30-minute unlock,
        /// subscribe to onCountdown. Each call starts a new timer, so callers must first stop the
        /// previous one, as reloadSongList does.
        /// </summary>
        void addItemSong()
        {
            // The endless row is a fixed row of the scene, not a song of the list, so its data is made here.
            if (FindObjectOfType<SongHolderEndless>() != null)
                FindObjectOfType<SongHolderEndless>().setSongData(new SongData { songId = SongData.END_LESS, file = SongData.END_LESS });
            for (int i = 0; i < SongData.songList.Count; i++)
            {
                SongData songData = SongData.songList[i];
                Log("songData=" + songData);
                Log("songId=" + songData.songId);
                // Skip the endless song
                if (songData.songId.Equals(SongData.END_LESS))
                {
                    continue;
                }
                GameObject item;
                // The index test uses i before the skip, so if songList[0] is the endless song,
                // firstItemSong is not used and every row is instantiated.
                if (!itemLogin.activeSelf && !itemChallengeTop.activeSelf && i == 0)
                {
                    firstItemSong.SetActive(true);
                    item = firstItemSong;
                }
                else
                {
                    item = Instantiate(prefabItemSong, verticleGroup);
                }
                var songHolder = item.GetComponent<SongHolder>();
                songHolder.setSongData(songData);
                if(!songHolder.setUnlocked || songHolder.isUnlocked30Mins)
                    onCountdown += songHolder.onCountdown;
            }
            countDownCoroutine = StartCoroutine(startCountdownTimer());

        }

        /// <summary>
        /// Loops until StopCoroutine is called or the object is deactivated or destroyed. One
        /// WaitForSeconds is reused each time round, and it counts scaled time, so ticks slow down
        /// when Time.timeScale is below 1.
        /// </summary>
        IEnumerator startCountdownTimer()
        {
            var delay = new WaitForSeconds(1f);
            while (true)
            {
                yield return delay;
                if (onCountdown != null)
                onCountdown();
            }
        }

        /// <summary>
        /// The popup waits in PopupQueue. When shown, it loads the daily reward scene additively
        /// and passes the queue's dismiss action to it.
        /// </summary>
        public void showPopupDailyReward()
        {
            var popup = new DelegatePopup().delegateShow((onDismiss) =>
            {
                // The DailyReward scene is loaded asynchronously; its dismiss is wired once the load
                // completes, because FindObjectOfType returns null while it is not.
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DailyReward", LoadSceneMode.Additive).completed += (load) =>
                {
                    FindObjectOfType<DailyRewardScene>().onDismiss = onDismiss;
                };
            });
            PopupQueue.enqueue(popup);
        }

        /// <summary>
        /// The unlocked songs are worked out when the popup is shown, not when it is queued.
        /// </summary>
        void showPopupNewUnlockedSong()
        {
            Debug.Log("====> Songbook.showPopupNewUnlockedSong");
            PopupQueue.enqueue(new DelegatePopup().delegateShow((onDismiss) =>
            {
                Log("show new songs++");
                StartCoroutine(showNewSongs(getNewUnlockedSongs(), onDismiss));
            }));
        }

        /// <summary>
        /// Waits for the additive load to finish, because FindObjectOfType cannot find
        /// UnlockedSongScene until then. On dismiss it runs the callback first, which lets the
        /// queue move on, and then resumes the preview if music is on.
        /// </summary>
        IEnumerator showNewSongs(List<SongData> songs, Action callback, bool changeTitle = false)
        {
            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/NewSongUnlocked", LoadSceneMode.Additive);
            FindObjectOfType<UnlockedSongScene>().setSongData(songs);
            if (changeTitle)
            {
                FindObjectOfType<UnlockedSongScene>().changeTitle();
            }
            FindObjectOfType<UnlockedSongScene>().onDismiss = () =>
            {
                if (callback != null)
                {
                    callback();
                }

                if (PlayerPrefs.GetInt("music_setting", 1) == 1)
                {
                    resumePreviewing();
                }
            };
        }
        /// <summary>
        /// Reactivates the list and menu and animates them back. slideLeft moves both X positions
        /// from 1200 to 0, slideRight from -1200 to 0, and fade uses From() to tween alpha from 0
        /// up to its current value. For any other effect nothing moves and onComplete is not
        /// called.
        /// </summary>
        internal void moveIn(string effect, TweenCallback onComplete)
        {
            isFocus = true;
            float delay = 0.3f;
            verticleGroup.parent.gameObject.SetActive(true);
            menuRoot.SetActive(true);
            if ("slideLeft".Equals(effect))
            {
                DOVirtual.Float(1200f, 0f, delay, (x) =>
                {
                    Vector3 pos = verticleGroup.parent.localPosition;
                    pos.x = x;
                    verticleGroup.parent.localPosition = pos;
                    pos = menuRoot.transform.localPosition;
                    pos.x = x;
                    menuRoot.transform.localPosition = pos;
                }).SetEase(Ease.OutSine).OnComplete(onComplete);
            }
            else if ("slideRight".Equals(effect))
            {
                DOVirtual.Float(-1200f, 0f, delay, (x) =>
                {
                    Vector3 pos = verticleGroup.parent.localPosition;
                    pos.x = x;
                    verticleGroup.parent.localPosition = pos;
                    pos = menuRoot.transform.localPosition;
                    pos.x = x;
                    menuRoot.transform.localPosition = pos;
                }).SetEase(Ease.OutSine).OnComplete(onComplete);
            }
            else if ("fade".Equals(effect))
            {
                verticleGroup.parent.GetComponent<CanvasGroup>().DOFade(0, delay).SetEase(Ease.InSine).From();
                menuRoot.GetComponent<CanvasGroup>().DOFade(0, delay).SetEase(Ease.InSine).From().OnComplete(onComplete);
            }
        }

        /// <summary>
        /// Only slideLeft moves anything. The list slides a fixed 1200 while the menu slides 1.2
        /// expanded widths, and isAnimating is cleared when the menu tween ends.
        /// </summary>
        internal void moveOut(string effect)
        {
            isAnimating = true;
            isFocus = false;
            float delay = 0.3f;
            if ("slideLeft".Equals(effect))
            {
                verticleGroup.parent.DOLocalMoveX(-1200, delay);
                menuRoot.transform.DOLocalMoveX(-1.2f * Device.expandedWidth, delay).OnComplete(() =>
                {
                    isAnimating = false;
                });
            }
        }

        /// <summary>
        /// Only "stars" songs with a threshold above lastStars and at most the current stars are
        /// returned. With lastStars 5 and 9 stars, songs needing 6 to 9 are listed.
        /// </summary>
        internal List<SongData> getNewUnlockedSongs()
        {
            List<SongData> songsUnlocked = new List<SongData>();
            for (int i = 0; i < SongData.songList.Count; i++)
            {
                SongData song = SongData.songList[i];
                if (song.type.Equals("stars") && song.starsToUnlock <= User.main.stars && song.starsToUnlock > lastStars)
                {
                    songsUnlocked.Add(song);
                }
            }
            return songsUnlocked;
        }

        #region Button Callback
        /// <summary>
        /// Chooses which challenge data to show. When the challenge has expired, old-before-new
        /// data is fetched. A signed-out user gets the cached current challenge, or a fetch if
        /// there is none. A signed-in user gets a fetch when the old cache is missing or not final.
        /// When the old cache is final, the user sees the current cache (or a fetch) if it was
        /// claimed or has no record, and the old cache if not.
        /// </summary>
        public void onClickButtonChallenge()
        {
            RubyAnalytics.logEventCount("click_challenge_button");
            // Kept in one lambda so every network callback can share it. isAnimating is checked
            // when the lambda runs, after any fetch, not when the button is tapped.
            Action enterChallengeScene = () => {
                if (isAnimating) {
                    return;
                }
                isAnimating = true;
                SongPreviewer.instance.pause();
                SoundManager.playSoundOnClick();
                startDisappearanceEffect(() => {
                    print("enter challenge scene: load scene");
                    SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/ChallengeScene", LoadSceneMode.Additive);
                });
            };
            // Every fetch path shows this dialog when the result is null, after hiding the loading
            // indicator.
            Action showDialogNetworkError = () => {
                DialogUtil.showDialogConfirm(LeanLocalization.GetTranslationText("error"),
                    LeanLocalization.GetTranslationText("network_error_msg"),
                    LeanLocalization.GetTranslationText("ok"));
            };
            var isSignedIn = User.isSignedIn();

            if (ChallengeHelper.isChallengeExpired())
            {
                print("challenge expired");
                GameSystem.showIndicator(true);
                ParseClient.getChallengeDataOldBeforeNew((challengeData) =>
                {
                    GameSystem.showIndicator(false);
                    if (challengeData == null)
                    {
                        showDialogNetworkError();
                        return;
                    }
                    ChallengeScene.challengeData = challengeData;
                    enterChallengeScene();
                });
            }
            else
            {
                print("challenge not expired");
                if (!isSignedIn)
                {
                    print("is not signed in");
                    var cacheDataCurrent = ChallengeHelper.getCachedChallengeData();
                    if (cacheDataCurrent == null)
                    {
                        print("cacheDataCurrent = null");
                        GameSystem.showIndicator(true);
                        ParseClient.getChallengeData((challengeData) =>
                        {
                            GameSystem.showIndicator(false);
                            if (challengeData == null)
                            {
                                showDialogNetworkError();
                                return;
                            }
                            ChallengeScene.challengeData = challengeData;
                            enterChallengeScene();
                        });
                    }
                    else
                    {
                        print("cacheDataCurrent not null" + cacheDataCurrent.rewards.Count);
                        ChallengeScene.challengeData = cacheDataCurrent;
                        enterChallengeScene();
                    }                   
                }
                else
                {
                    print("is signed in");
                    var cacheDataOld = ChallengeHelper.getCachedOldChallengeData();
                    if (cacheDataOld == null || cacheDataOld.isFinal == false)
                    {
                        print("cacheDataOld = null || cacheDataOld.isFinal = false");
                        GameSystem.showIndicator(true);
                        ParseClient.getChallengeDataOldBeforeNew((challengeData) =>
                        {
                            GameSystem.showIndicator(false);
                            if (challengeData == null)
                            {
                                showDialogNetworkError();
                                return;
                            }
                            ChallengeScene.challengeData = challengeData;
                            enterChallengeScene();
                        });
                    }
                    else
                    {
                        print("cacheDataOld != null & isFinal");
                        if (cacheDataOld.isClaimed || cacheDataOld.myRecord == null)
                        {
                            print("isClaimed || myRecord = null");
                            var cacheDataCurrent = ChallengeHelper.getCachedChallengeData();
                            if (cacheDataCurrent == null)
                            {
                                print("cacheDataCurrent = null");
                                GameSystem.showIndicator(true);
                                ParseClient.getChallengeData((challengeData) =>
                                {
                                    GameSystem.showIndicator(false);
                                    if (challengeData == null)
                                    {
                                        showDialogNetworkError();
                                        return;
                                    }
                                    ChallengeScene.challengeData = challengeData;
                                    enterChallengeScene();
                                });
                            }
                            else
                            {
                                print("cacheDataCurrent != null");
                                ChallengeScene.challengeData = cacheDataCurrent;
                                enterChallengeScene();
                            }
                        }
                        else
                        {
                            print("is not claimed && myRecord != null");
                            ChallengeScene.challengeData = cacheDataOld;
                            enterChallengeScene();
                        }
                    }
                }
            }

        }
        /// <summary>
        /// If the count has dropped to zero since the button was shown, the tap just hides the
        /// button.
        /// </summary>
        public void onClickButtonGiftBox()
        {
            if (User.main.giftboxes > 0)
            {
                StartCoroutine(showDialogGiftboxRewarded());
            }
            else
            {
                giftBoxButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Waits for the dialog scene to load before finding its component, then passes the user's
        /// current gift box count as the reward.
        /// </summary>
        static IEnumerator showDialogGiftboxRewarded()
        {
            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogGiftBoxRewarded", LoadSceneMode.Additive);

            var challengeReward = new ChallengeReward();
            challengeReward.giftbox = User.main.giftboxes;
            FindObjectOfType<DialogGiftboxRewarded>().setData(challengeReward);

        }

        /// <summary>
        /// Keeps the diamond group on screen while the achievement scene loads on top.
        /// </summary>
        public void openAchievementScene()
        {
            if (isAnimating)
            {
                return;
            }
            isAnimating = true;
            SongPreviewer.instance.pause();
            SoundManager.playSoundOnClick();
            disappearExceptDiamondGroup(() =>
            {
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/Achievement", LoadSceneMode.Additive);
            });
        }

        /// <summary>
        /// When a shop already exists, nothing else runs here and no second shop scene loads.
        /// </summary>
        public void openShop()
        {
            if (isAnimating)
            {
                return;
            }
            isAnimating = true;
            if(FindObjectOfType<ShopScript>() == null) {
                
                SongPreviewer.instance.pause();
                RubyAnalytics.logEventCount("shop_open");
                SoundManager.playSoundOnClick();
                disappearExceptDiamondGroup(() =>
                {
                    SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/Shop", LoadSceneMode.Additive);
                });
            }
        }

        public void openSettingScene()
        {
            if (isAnimating)
            {
                return;
            }
            isAnimating = true;
            SongPreviewer.instance.pause();
            RubyAnalytics.logEventCount("settings_open");
            SoundManager.playSoundOnClick();
            startDisappearanceEffect(() =>
            {
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/SettingScene", LoadSceneMode.Additive);
            });
        }

        /// <summary>
        /// Does not hide the menu. isAnimating is used here as a 0.5s guard against double taps,
        /// and the diamond store loads only if it is not already open.
        /// </summary>
        public void onClickButtonBuyMoreDiamond()
        {
            if(isAnimating)
            {
                return;
            }
            isAnimating = true;
            DOVirtual.DelayedCall(0.5f, () => {
                isAnimating = false;
            });
            if (FindObjectOfType<DialogDiamondStoreScript>() == null)
            {
                RubyAnalytics.logEventActionLabel("diamond_shop_open", "location", "Songbook", "item", "diamond");
                SoundManager.playSoundOnClick();
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
            }
        }

        /// <summary>
        /// Uses the same 0.5s double-tap guard as the diamond store and opens the daily reward
        /// scene over the menu without hiding it.
        /// </summary>
        public void openDailyReward()
        {
            if (isAnimating)
            {
                return;
            }
            isAnimating = true;
            DOVirtual.DelayedCall(0.5f, () => {
                isAnimating = false;
            });
            SoundManager.playSoundOnClick();
            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DailyReward", LoadSceneMode.Additive);
        }

        /// <summary>
        /// Keeps the diamond group visible and loads the free shop once the other groups are
        /// hidden.
        /// </summary>
        public void openFreeShop()
        {
            if (isAnimating)
            {
                return;
            }
            isAnimating = true;
            SongPreviewer.instance.pause();
            RubyAnalytics.logEventCount("free_shop_open");
            SoundManager.playSoundOnClick();
            startDisappearanceEffectExceptDiamondGroup(() =>
            {
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/FreeShop", LoadSceneMode.Additive);
            });
        }
        #endregion

        /// <summary>
        /// Each subscription here is undone in OnDisable. The pairing stops handlers from piling up
        /// when the menu is disabled and enabled again.
        /// </summary>
        void OnEnable()
        {
            AuthListener.onLoggedIn += onLoggedIn;
            AuthListener.onSongRecordsUpdated += onSongRecordsUpdated;
            BackPressHandler.addListener(this);
            TapBattle.EventRegister.StartEventListener<TapBattle.GameEvent>(this);
        }

        /// <summary>
        /// Stars are recounted before the rows refresh, so each row's updateUI sees the new total.
        /// </summary>
        void onSongRecordsUpdated()
        {
            User.main.countStars();
            foreach (var songHolder in FindObjectsOfType<SongHolder>())
            {
                songHolder.updateUI();
            }
            if (FindObjectOfType<SongHolderEndless>() != null)
            {
                FindObjectOfType<SongHolderEndless>().updateUI();
                Songbook.Log("FindObjectOfType<SongHolderEndless>()" + FindObjectOfType<SongHolderEndless>().gameObject.name);
            }
            StarUIDirector.updateAllObjects();
        }

        void onLoggedIn()
        {
            userInfo.setUser(User.main);
            StarUIDirector.updateAllObjects();
            DiamondUIDirector.updateAllObjects();
        }

        /// <summary>
        /// Saves the star count at the moment the menu goes away, so the next visit can tell which
        /// songs were unlocked since.
        /// </summary>
        void OnDisable()
        {
            lastStars = User.main.stars;
            AuthListener.onLoggedIn -= onLoggedIn;
            AuthListener.onSongRecordsUpdated -= onSongRecordsUpdated;
            BackPressHandler.removeListener(this);
            TapBattle.EventRegister.StopEventListener<TapBattle.GameEvent>(this);
        }

        /// <summary>
        /// Static, so other screens can call it. It stops the timer and clears onCountdown so rows
        /// about to be destroyed get no more ticks. Destroy takes effect at the end of the frame,
        /// so child indexes stay valid during the loop. Stars are recounted even when no Songbook
        /// is found.
        /// </summary>
        public static void reloadSongList()
        {
            Songbook songbook = FindObjectOfType<Songbook>();
            if (songbook != null)
            {
                songbook.StopCoroutine(songbook.countDownCoroutine);
                songbook.onCountdown = null;
                Log("reload Songlist");
                songbook.itemLogin.SetActive(false);
                songbook.itemChallengeTop.SetActive(false);
                songbook.itemChallenge.SetActive(false);
                for (int i = 0; i < songbook.verticleGroup.childCount; i++)
                {
                    // Only children with a SongHolder are removed, and firstItemSong is kept, so
                    // the login, rate and last items survive.
                    if (songbook.verticleGroup.GetChild(i).GetComponent<SongHolder>() != null && !songbook.verticleGroup.GetChild(i).gameObject.Equals(songbook.firstItemSong))
                    {
                        Destroy(songbook.verticleGroup.GetChild(i).gameObject);
                    }
                }

                songbook.setupItemLoginNChallenge();
                songbook.addItemSong();

                songbook.itemRate.transform.SetAsLastSibling();
                songbook.lastItem.SetAsLastSibling();
            }
            User.main.countStars();
            StarUIDirector.updateAllObjects();
        }

        /// <summary>
        /// Runs once ever: the flag is saved before the overlay is built. The free shop button is
        /// moved into the overlay so it shows above it, and each of the three close paths moves it
        /// back under the footer's content before destroying the overlay, so the button is not
        /// destroyed along with it.
        /// </summary>
        public void checkToShowFreeShopIntro()
        {
            var show = PlayerPrefs.GetInt("introduce_free_shop", 0);
            if (show == 0)
            {
                PlayerPrefs.SetInt("introduce_free_shop", 1);
                PlayerPrefs.Save();
                var intro = Resources.Load("FreeShopIntro") as GameObject;
                GameObject newIntro = Instantiate(intro);
                newIntro.transform.SetParent(menuRoot.transform, true);
                var rectTransform = newIntro.GetComponent<RectTransform>();
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;
                newIntro.transform.localScale = Vector3.one;
                var freeShopButton = footerGroup.transform.Find("Content/FreeShop");
                freeShopButton.SetParent(newIntro.transform, true);
                newIntro.GetComponentInChildren<TouchListener>().onClick = (eventData) =>
                {
                    freeShopButton.SetParent(footerGroup.transform.GetChild(0));
                    Destroy(newIntro);
                };
                newIntro.transform.Find("IntroBg").GetComponent<Button>().onClick.AddListener(() =>
                {
                    freeShopButton.SetParent(footerGroup.transform.GetChild(0));
                    openFreeShop();
                    Destroy(newIntro);
                });
                freeShopButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    freeShopButton.SetParent(footerGroup.transform.GetChild(0));
                    openFreeShop();
                    Destroy(newIntro);
                });

            }
        }

        /// <summary>
        /// Scans the rows for one with the same songId, and remembers the first row that needs more
        /// stars as the place to insert. A match just gets the new data. Otherwise the song is
        /// added to songList, which is re-sorted, and a row is created at that place.
        /// </summary>
        public void focusToSong(SongData songData)
        {
            SongHolder songHolderToFocus = null;
            int songHolderSiblingIndex = -1;
            for (var i = 0; i < verticleGroup.childCount; i++)
            {
                var songItem = verticleGroup.GetChild(i);
                var songHolder = songItem.GetComponent<SongHolder>();
                if (songHolder != null && songHolder.songData != null)
                {
                    if (songHolderSiblingIndex == -1 && songHolder.songData.starsToUnlock > songData.starsToUnlock)
                    {
                        songHolderSiblingIndex = i;
                    }
                    if (songHolder.songData.songId.Equals(songData.songId))
                    {
                        songHolderToFocus = songHolder;
                        break;
                    }
                }
            }
            if (songHolderToFocus == null)
            {
                SongData.songList.Add(songData);
                SongData.sortSongList();
                // With no row needing more stars, the index is the child count minus 2, read
                // before the new row is added. With N children, the new row lands at N-2, ahead of
                // the last two children.
                if (songHolderSiblingIndex == -1)
                {
                    songHolderSiblingIndex = verticleGroup.childCount - 2;
                }
                var newItemSong = Instantiate(prefabItemSong, verticleGroup);
                newItemSong.transform.SetSiblingIndex(songHolderSiblingIndex);

                var songHolder = newItemSong.GetComponent<SongHolder>();
                songHolder.setSongData(songData);
                if (!songHolder.setUnlocked || songHolder.isUnlocked30Mins)
                    onCountdown += songHolder.onCountdown;
                // Rebuilds the layout at once, so the new row's position is correct in this frame
                // rather than after the next layout pass.
                LayoutRebuilder.ForceRebuildLayoutImmediate(verticleGroup.GetComponent<RectTransform>());
            }
            else
            {
                songHolderToFocus.setSongData(songData);
            }
        }

        /// <summary>
        /// Moves the content so the row comes into view. When the row is less than half a matched
        /// height from lastItem, the target is pushed further by the shortfall. With half-height
        /// 960 and a distance of 400, the offset is 560. The tween is speed-based at 5000 units per
        /// second, and the row's preview starts when it ends.
        /// </summary>
        void scrollToSong(Transform songHolder)
        {
            var distanceToTop = songHolder.localPosition.y - lastItem.localPosition.y;
            float viewOffset = 0;

            if (distanceToTop < 0.5f * Device.matchedWidthHeight) {
                viewOffset = 0.5f * Device.matchedWidthHeight - distanceToTop;
            }

            verticleGroup.DOLocalMoveY(- songHolder.localPosition.y - viewOffset, 5000f).SetSpeedBased().OnComplete(() =>
            {
                songHolder.GetComponent<SongHolder>().OnClickButtonPreview();
            });
        }

        /// <summary>
        /// Asks for confirmation before quitting. Only the second button ("yes") calls the static
        /// exit method on the Android Java class.
        /// </summary>
        public bool onBackPress()
        {
            DialogUtil.showDialog2Buttons(
                LeanLocalization.GetTranslationText("quit_game"),
                LeanLocalization.GetTranslationText("quit_game_question"),
                LeanLocalization.GetTranslationText("no"),
                LeanLocalization.GetTranslationText("yes")
            ).setOnButton2Click(() => {
                new AndroidJavaClass("com.selrobex.KdTool").CallStatic("exit", new object[0]);
            });
            return false;
        }

        /// <summary>
        /// Single-song form of showNewSongs. It always changes the title, and on dismiss it resumes
        /// the preview in the same way.
        /// </summary>
        IEnumerator showNewSongs(SongData songData, Action onDissmiss)
        {
            Log("show dialog NewSongUnlocked");
            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/NewSongUnlocked", LoadSceneMode.Additive);
            var songList = new List<SongData>();
            songList.Add(songData);
            FindObjectOfType<UnlockedSongScene>().setSongData(songList);
            FindObjectOfType<UnlockedSongScene>().changeTitle();
            Log("setData for NewSongUnlocked");
            FindObjectOfType<UnlockedSongScene>().onDismiss = () =>
            {
                if (onDissmiss != null)
                {
                    onDissmiss();
                }
                if (PlayerPrefs.GetInt("music_setting", 1) == 1)
                {
                    resumePreviewing();
                }
            };
        }

        /// <summary>
        /// Handles only the first pending notification and removes it whether it is valid or not,
        /// so one notification is handled per visit. A "song" notification with every key present
        /// becomes a SongData. If the song has not been played yet, it is marked unplayed, added to
        /// the list and to the rows, and its popup is queued. "news" and unknown types are just
        /// removed.
        /// </summary>
        void processNotification()
        {
            Log("processNotification count=" + GameSystem.pendingNotifications.Count);
            if (GameSystem.pendingNotifications.Count > 0)
            {
                Dictionary<string, string> notification = GameSystem.pendingNotifications[0];
                if (notification.ContainsKey("type"))
                {
                    string type = notification["type"];
                    switch (type)
                    {
                        case "song":
                            if (notification.ContainsKey("song_id")
                            && notification.ContainsKey("song_type")
                            && notification.ContainsKey("url_audio")
                            && notification.ContainsKey("url_track")
                            && notification.ContainsKey("song_type")
                            && notification.ContainsKey("star_required")
                            && notification.ContainsKey("song_title"))
                            {
                                SongData songData = new SongData();
                                songData.songId = notification["song_id"];
                                // Both URLs are the file host from remote config followed by the
                                // path sent in the notification.
                                songData.urlAudio = RemoteConfig.getInstance().getFileHostURL() + notification["url_audio"];
                                songData.urlTrack = RemoteConfig.getInstance().getFileHostURL() + notification["url_track"];
                                songData.type = notification["song_type"];
                                songData.starsToUnlock = int.Parse(notification["star_required"]);
                                // Sorting the list sets starsToUnlock from the star tier in use.
                                songData.star1 = songData.star2 = songData.star3 = songData.starsToUnlock;
                                // Local paths are built from the song id under "encrypted/", with
                                // the mp3 in its own folder.
                                songData.file = "encrypted/" + songData.songId;
                                songData.mp3 = "encrypted/mp3/" + songData.songId;
                                songData.title = notification["song_title"];
                                songData.revision = 0;
                                songData.isEncrypted = true;
                                songData.isNewSong = true;
                                if (!SongHelper.isNewSongPlayed(songData))
                                {
                                    SongHelper.setUnplayedForNewSong(songData);
                                    SongData.AddToListNewSong(songData);
                                    focusToSong(songData);
                                    var popup = new DelegatePopup().delegateShow((onDismiss) =>
                                    {
                                        StartCoroutine(showNewSongs(songData, onDismiss));
                                    });
                                    PopupQueue.enqueue(popup);
                                }
                            }
                            else
                            {
                                Debug.LogError("Missing required song data");
                            }
                            break;
                        case "news":
                            break;
                    }
                }
                else
                {
                    Debug.LogError("missing notification type");
                }
                
                GameSystem.pendingNotifications.RemoveAt(0);
            }
        }

        /// <summary>
        /// Reloads the list only when a challenge row is showing, since the reload hides those
        /// rows.
        /// </summary>
        public void OnEvent(TapBattle.GameEvent newEvent)
        {
            if(newEvent.EventName.Equals("DisableChallenge"))
            {
                if(itemChallenge.activeSelf || itemChallengeTop.activeSelf)
                {
                    reloadSongList();
                }
            }
        }
    }
}
