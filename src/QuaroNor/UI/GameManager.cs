/*
 * Runs one play session of a rhythm game in which a ball jumps along a lane of platforms, one per
 * note of a parsed chart. Awake loads the chart, or starts parsing an endless chart on a worker
 * thread, and Start waits for it before a coroutine spawns platforms ahead of the ball. Each
 * platform is sized from note time gaps, shifted into a lateral channel, and recorded in
 * platformNoteMapping under the spawn count that is also its object name. Jump callbacks from the
 * player raycast down to find the platform, map it back to its note, score combos and move
 * progress, while game events drive game over, continue and restart. Mode, speed and song data are
 * static and outlive the scene, and Awake falls back to endless mode when songData is null.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Lean.Localization;
using TapBattle;
using QuaroNor.Parse;
using CloudOnce;

namespace QuaroNor.UI {
    public class GameManager: MonoBehaviour, BackPressListener, EventListener<GameEvent>, EventListener<CollectingItemEvent> {

        /// <summary>
        /// Serves three roles: the default jump animation time, the spawner's wait interval in
        /// seconds, and the speed gained per endless lap (lap 2 gives currentSpeedPercent 1 + 2 *
        /// 0.2 = 1.4).
        /// </summary>
        public const float INCREASED_SPEED_STEP = 0.2f;

        /// <summary>
        /// Mode values stored in the static gameMode; normal and challenge share the chart-driven
        /// spawner, and endless uses the random-song spawner.
        /// </summary>
        public const int MODE_NOMAL = 0;
        public const int MODE_ENDLESS = 1;
        public const int MODE_CHALLENGE = 2;

        /// <summary>
        /// World units per second; timeToDistance multiplies by this value, so a 0.4 s note gap
        /// becomes a 2-unit gap.
        /// </summary>
        public static int DEFAULT_GAME_SPEED = 5;
        public static int DEFAUL_GAME_SPEED_ENDLESS_MODE = 4;
        public static int DEFAUL_NUMBER_PLATFORM_TO_SPEED_UP = 20;
        public static float DEFAUL_SPEED_UP = 0.5f;
        public static bool testBall = false;

        /// <summary>
        /// Combo thresholds: a streak below 5 is level 0, 5 to 14 is level 1, 15 to 29 is level 2,
        /// and 30 or more is level 3. The level is the index of the first threshold the streak has
        /// not reached.
        /// </summary>
        public List<int> comboLevels = new List<int> { 5, 15, 30 };

        /// <summary>
        /// Static, so it keeps its value across scene loads; Awake overwrites it with endless mode
        /// when no songData was set.
        /// </summary>
        static int gameMode = GameManager.MODE_NOMAL;
        /// <summary>
        /// Reset on Awake, initGame and continue, and raised per endless lap or per finished
        /// endless track; distances and times derived from it use its value at the moment of use.
        /// </summary>
        public static float gameSpeed = DEFAULT_GAME_SPEED;
        public float numberPlatformToSpeedUp = DEFAUL_NUMBER_PLATFORM_TO_SPEED_UP;
        public float speedUpEndless = DEFAUL_SPEED_UP;

        public const float BG_CUBE_DEFAULT_SPEED = 2f;
        /// <summary>
        /// Scaled by combo level in onComboChange, from 2 at level 0 up to 8 at level 3.
        /// </summary>
        public static float bgCubeSpeed = BG_CUBE_DEFAULT_SPEED;

        /// <summary>
        /// Recomputed in findEMPlatforms as EMThreshold * gameSpeed. SpawnPlatform never makes a
        /// platform shorter than this, and a platform clamped to exactly this length may become a
        /// rapid platform.
        /// </summary>
        float minPlatformLength = 1.5f;

        /// <summary>
        /// Ascending note indexes whose gap to the next note is below the song's EMThreshold, kept
        /// only in runs of two or more.
        /// </summary>
        List<int> EMPlatformIndexes = new List<int>();

        public int numberOfPlayToShowInterstitial = 5;

        public static event GameStart OnGameStarted;
        public static event GameEnd OnGameEnded;

        public delegate void GameStart();
        public delegate void GameEnd();

        private static void Log(object message)
        {
            Utils.Log("GameManager", message);
        }

        /// <summary>
        /// checkpoint counts collected checkpoint items (up to 3 in a normal song),
        /// checkpointNoteIndex is the note of the latest one and checkpointScore the score at that
        /// moment; restart and continue restore from these.
        /// </summary>
        int checkpoint = 0, checkpointNoteIndex = 0, checkpointScore = 0;

        public int timeContinue = 0;

        internal int lastCheckpoint = 0, lastScore = 0;

        bool showComboHolder = true;

        /// <summary>
        /// The extra gap added to every endless platform starts at 1 and falls by 0.1 per endless
        /// song, never below 0.
        /// </summary>
        public static float endLessModeDistanceExtendDefault = 1;
        public float endLessModeDistanceExtend = GameManager.endLessModeDistanceExtendDefault;
        public static float endLessModeDistanceExtendChange = 0.1f;

        public GameObject platformPrefab;
        public GameObject prefabRapidPlatform;

        public GameObject cameraMenu;
        public Transform mainCam;

        public Transform firstPlatform;

        public ComboDirector comboDirector;

        public Player player;

        public CanvasManager canvasManager;

        public GameObject completionPoint;

        /// <summary>
        /// Object pools: an inactive entry is reused by getAvailablePlatform before a new one is
        /// instantiated.
        /// </summary>
        List<GameObject> listPlatform = new List<GameObject>();
        List<GameObject> listRapidPlatform = new List<GameObject>();

        List<string> endlessTitles = new List<string>() {"ENDLESS MODE", "Unstoppable!", "Rampage!", "Dominating!", "Holy Shit!", "Godlike!", "Epic!", "Legendary!"};
        /// <summary>
        /// positionCube is the lateral channel of the latest spawned platform. spawnCount is the
        /// key and name of the latest platform; it starts at 1, so the first spawn becomes "2", the
        /// same id that jumps off CubeStart resolve to.
        /// </summary>
        int positionCube = 0, spawnCount = 1;

        /// <summary>
        /// mainTrack is the track the ball is playing. In endless mode nextTrack receives each
        /// freshly parsed track, and endLessGenTrack is the track platforms are generated from,
        /// which runs ahead of mainTrack.
        /// </summary>
        internal SongModel.Track mainTrack;
        SongModel.Track nextTrack, endLessGenTrack;
        System.Threading.Thread endlessSongParser;

        internal SongModel.Song song;

        /// <summary>
        /// Index of the last note that has a platform; -1 means none yet, and each spawner restart
        /// sets it back to -1.
        /// </summary>
        int renderedNoteIndex = -1;
        Dictionary<int, int> playedBgNoteIndexes;

        /// <summary>
        /// Keyed by spawnCount, the same number that names the platform object, so a raycast hit's
        /// parent name gives back its note index and channel.
        /// </summary>
        internal Dictionary<int, PlatformData> platformNoteMapping;
        /// <summary>
        /// Note index to world z at which a perfect jump off that note's platform is centred.
        /// </summary>
        Dictionary<int, float> comboPositionMapping;
        int platformsPass = 0;

        /// <summary>
        /// endOfLastPlatform is the z where the next gap begins and grows by each spawn distance.
        /// distanceOverAnimation is the z covered during one jump animation, computed once in
        /// Awake.
        /// </summary>
        float endOfLastPlatform = 0, distanceOverAnimation;
        internal int comboSoundIndex = 0;

        /// <summary>
        /// Full width of the perfect window, so a jump counts within 0.3 on either side of the
        /// target z.
        /// </summary>
        float comboDistance = 0.6f;

        /// <summary>
        /// On continue the first platform is 12 long, and the ball is placed 2 seconds of travel
        /// (10 units at speed 5) before its end.
        /// </summary>
        float firstPlatformLengthOnRestart = 12;
        float timeLoopbackOnRestart = 2f;

        internal int comboLevel = 0;

        public static bool isPlaying = false;

        internal static SongData songData;

        ItemManager itemManager;
        int comingNoteIndex = 0;

        bool playerVisibled = false;
        int colorIndex = 0;

        /// <summary>
        /// Stays -1 until the first endless parse finishes; the parser thread uses the negative
        /// value to know it is handling the first song.
        /// </summary>
        int endlessModePlayNoteIndex = -1;

        /// <summary>
        /// Static pool of endless songs not yet drawn. Each draw removes its entry, and the pool is
        /// refilled only once it is empty, so every song plays once per cycle.
        /// </summary>
        static List<object[]> endlessSongData;

        float platformDistanceEndlesMode = 2f;

        GameObject comboHolderPrefab;

        /// <summary>
        /// nextDirection and clearNextDirection carry a lateral step from one spawn to the next
        /// during runs of short gaps. restoreJumpingSpeedAt is the note index at which the jump
        /// time returns to its default.
        /// </summary>
        int nextDirection = 0;
        bool clearNextDirection = false;
        int restoreJumpingSpeedAt = 0;

        internal static int testBallID = 0;

        /// <summary>
        /// Platforms extend headLength before and tailLength past their gap.
        /// calculateExpansionLength shrinks these per note into currentHeadLength and
        /// currentTailLength, never below minExpansionLength.
        /// </summary>
        internal float headLength = 0.6f;
        internal float tailLength = 0.4f;
        internal bool continueAtCheckpoint;
        internal float minExpansionLength;
        internal float decrementPerPlatformHead;
        internal float decrementPerSecondHead;
        internal float decrementPerPlatformTail;
        internal float decrementPerSecondTail;
        internal bool headExpansionDecreaseByPlatform = true;
        internal bool tailExpansionDecreaseByPlatform = true;
        internal float basicLength;
        internal float currentHeadLength;
        internal float currentTailLength;
        int lastDistanceChannel;
        int lastIndexHasDiamond;
        float platformHeight;
        /// <summary>
        /// After a continue, platforms can get an extra head segment that starts at
        /// headLengthOnContinue and shrinks by decrementPerPlatformOnContinue for each note past
        /// noteIndexOnContinue.
        /// </summary>
        float headLengthOnContinue = 1f;
        float decrementPerPlatformOnContinue = 0.05f;
        float currentHeadLengthOnContinue;
        float noteIndexOnContinue;
        public Material CSPlatformMaterial;
        /// <summary>
        /// A diamond needs at least 10 spawns since the previous one, and then passes a roll of
        /// about 2.5 in 99.
        /// </summary>
        public int MIN_DISTANCE_HAS_DIAMOND = 10;
        public float RATIO_DIAMOND = 2.5f;
        int continueCount;
        double runningTime;
        /// <summary>
        /// Camera Y targets for the slide-in and slide-out effects; the out position is 60 units
        /// above the in position.
        /// </summary>
        float cameraPosYIn, cameraPosYOut;
        float twistCircleRadius;
        /// <summary>
        /// Vertical offset of each platform's cube below its pivot, so that rotating a platform
        /// about its pivot moves the cube around a circle.
        /// </summary>
        float platformCubePosY;
        GameObject[] tutorialObjects;
        /// <summary>
        /// Key of the platform the ball is on; switchTwistMode and timeToNextPlatform measure from
        /// it.
        /// </summary>
        internal int platformRollingOn;
        bool testQuickPlay;
        bool enableEndlessMode = true;
        internal int endlessLap;
        /// <summary>
        /// Music and jump speed multiplier, 1 on the first pass and 1 + lap * 0.2 after endless
        /// laps.
        /// </summary>
        float currentSpeedPercent = 1f;
        internal int endlessModeContinueCount;
        internal int numCollectedDiamonds;
        internal int maxComboLevelReached;
        float ingameStartTime;
        internal TwistMode twistMode;
        /// <summary>
        /// Channel spacing in flat mode: channel -2 sits at x = -5.
        /// </summary>
        internal float platformSpaceFlatMode = 2.5f;
        bool switchingTwistMode;
        bool isCompletionPointCollected;
        float delayedToStartMusic;

        /// <summary>
        /// Runs a frame after Awake; it has to wait for the endless parse because every measurement
        /// after it reads mainTrack.
        /// </summary>
        IEnumerator Start() {
            setupAppearanceValues();
            // The camera is first pushed out, then tweened back in, so the scene opens with a
            // slide.
            startAppearanceEffect(null);
            Application.targetFrameRate = 60;
            System.GC.Collect();

            yield return null;
            // The first endless chart is parsed on another thread, and the track is built from it.
            while (gameMode == MODE_ENDLESS && mainTrack == null) yield return null;
            // Joining makes sure the worker thread has finished writing song, nextTrack and
            // endLessGenTrack before the main thread relies on them.
            if (gameMode == MODE_ENDLESS) endlessSongParser.Join();

            firstPlatform = GameObject.Find("CubeStart").transform;
            // The cube height feeds platformCubePosY, so updatePlatformPosY must run after this
            // line.
            platformHeight = firstPlatform.GetComponentInChildren<Renderer>().bounds.size.y;
            twistCircleRadius = 3 - platformHeight / 2;
            updatePlatformPosY();

            firstPlatform.GetChild(0).localPosition = Vector3.up * platformCubePosY;

            // The first spawned gap starts at the far end of the start cube.
            endOfLastPlatform = firstPlatform.position.z + firstPlatform.GetChild(0).localScale.z / 2;
            itemManager = GetComponent<ItemManager>();
            if (gameMode == MODE_ENDLESS) {
                canvasManager.hideOnEndlessMode();
            } else {
                UserProperties.totalSongStart++;
                ingameStartTime = Time.realtimeSinceStartup;

                // Play-count analytics: the first 10 plays send a numbered event, and later plays
                // send one only for the last and the third-from-last song.
                int playCount = UserProperties.checkTotalSongPlayed(songData.songId);
                if (playCount <= 10) {
                    RubyAnalytics.logAppFlyerEvent("lvup_" + playCount);
                } else {
                    if (songData.songId.Equals(SongData.getLastSongId(2)))
                    {
                        RubyAnalytics.logAppFlyerEvent("lvup_maxminus2");
                    }
                    if (songData.songId.Equals(SongData.getLastSongId(0)))
                    {
                        RubyAnalytics.logAppFlyerEvent("lvup_max");
                    }
                }
            }
            checkpointNoteIndex = 0;
            DiamondUIDirector.updateAllObjects();

            // Quick play changes renderedNoteIndex, so it has to run before the spawner starts in
            // startRenderPlatforms.
            checkToSetupQuickPlay();
            startRenderPlatforms();

            ParseClient.checkToFetchFriendLeaderboard(songData.file);
        }

        void checkToSetupQuickPlay() {            
            if (testQuickPlay) {
                checkpoint = 2;
				// Jumps rendering to five notes before the end with two checkpoints counted, so a
				// tester reaches the finish at once.
				renderedNoteIndex = mainTrack.notes.Count - 5;
			}
		}

        public void updatePlatformPosY()
        {
            // Example: a cube 0.5 high and a ball 0.4 wide give -3 - 0.25 - 0.2 - 0.025 = -3.475
            // below the pivot.
            platformCubePosY = - 3 - platformHeight / 2 - player.getBallSize() / 2 - 0.025f;
        }

        bool isWaitingForContinueGame;
        /// <summary>
        /// Listeners are registered only while the component is enabled, and OnDisable removes the
        /// same three.
        /// </summary>
        void OnEnable()
        {
            BackPressHandler.addListener(this);
            EventRegister.StartEventListener<GameEvent>(this);
            EventRegister.StartEventListener<CollectingItemEvent>(this);

        }
        void OnDisable()
        {
            BackPressHandler.removeListener(this);
            EventRegister.StopEventListener<GameEvent>(this);
            EventRegister.StopEventListener<CollectingItemEvent>(this);
        }

        public bool onBackPress()
        {
            return false;
        }

        /// <summary>
        /// Called when the ball takes a checkpoint item. The score snapshot here is what restart
        /// and continue restore. The third checkpoint in a song without endless mode locks input
        /// and fades the music; every other checkpoint marks a twist-mode switch as pending.
        /// </summary>
        internal void onGetCheckPointItem(int noteIndex) {
            checkpointNoteIndex = noteIndex;
            checkpoint++;
            Log("get checkpoint: " + checkpoint);
            checkpointScore = canvasManager.getPoint();
            SoundManager.instance.playClip(audioOnCollectCheckPoint);
            canvasManager.createCheckPointSeed(checkpoint);
            if (checkpoint == 3 && !enableEndlessMode) {
                new FirebaseEventBuilder("song_end").addStringValue("song_id", songData.songId).addStringValue("name", songData.title).addDoubleValue("level", songData.sortIndex).addStringValue("unlock", SongHelper.currentUnlockedType);
                player.lockTouch();
                SoundManager.instance.fadeOutMusic(1);
            } else {
                switchingTwistMode = true;
            }
        }

        /// <summary>
        /// Dispatches on the event name. Game over and completion both go through OnGameEnd, and
        /// only normal and challenge runs send song analytics.
        /// </summary>
        public void OnEvent(GameEvent newEvent) {           
            if (newEvent.EventName.Equals("GameComplete")) {
                SoundManager.instance.playClip(audioOnCompleteGame);
                OnGameEnd();
                if (gameMode != GameManager.MODE_ENDLESS)
                {
                    new FirebaseEventBuilder("song_end").addStringValue("song_id", songData.songId).addStringValue("song_name", songData.title).addLongValue("song_star", checkpoint).addStringValue("unlock", SongHelper.currentUnlockedType);
                }
            } else if (newEvent.EventName.Equals("GameOver")) {
                OnGameEnd();

                if (gameMode != GameManager.MODE_ENDLESS) {
                    // getCompleteNotePercent is read before anything resets comingNoteIndex, so
                    // the reported progress is the note the ball reached.
                    int percentComplete = getCompleteNotePercent();
                    int point = canvasManager.getPoint();
                    new FirebaseEventBuilder("song_fail").addStringValue("song_id", songData.songId).addStringValue("song_name", songData.title).addDoubleValue("score", point).addStringValue("unlock", SongHelper.currentUnlockedType).addDoubleValue("playtime", SoundManager.instance.currentMp3Time()).addDoubleValue("progress", percentComplete).addLongValue("song_star", checkpoint).addLongValue("song_lap", endlessLap);
                }
            } else if (newEvent.EventName.Equals("GameContinue")) {
                onContinueNormalMode();
            } else if (newEvent.EventName.Equals("GameRestart")) {
                onRestart();
            }
        }

        public int getCheckpoint() {
            return checkpoint;
        }

        internal void onGetItemDimond() {
            SoundManager.instance.playClip(audioOnCollectDiamond);
            canvasManager.createDiamondSeed();
            numCollectedDiamonds++;
		}

        public List<GameObject> getListPlatform()
        {
            return listPlatform;
        }

        /// <summary>
        /// Finds the platform after the current one by its name and divides the gap from the ball
        /// to that platform's near edge by gameSpeed; a 10-unit gap at speed 5 gives 2 s. Returns 0
        /// when no such platform exists.
        /// </summary>
        internal float timeToNextPlatform()
        {
            var nextPlatform = transform.Find((platformRollingOn + 1) + "");
            if (nextPlatform != null){
                float distance = nextPlatform.position.z - nextPlatform.GetChild(0).localScale.z / 2 - player.transform.position.z;
                return distance / gameSpeed;
            }
            else{
                return 0;
            }
        }

        /// <summary>
        /// Reaching the finish either advances the endless loop or ends the game. In the endless
        /// case the spawner has already raised endlessLap and currentSpeedPercent when it rendered
        /// the last platform, so updateGameSpeed applies the new lap's speed here.
        /// </summary>
        public void OnEvent(CollectingItemEvent newEvent) {
            if (newEvent.itemType == CollectingItemEvent.TYPE_ITEM_COMPLETIONPOINT) { //hit endline
                if (enableEndlessMode) {
                    DOVirtual.DelayedCall(1f, () => {
                        newEvent.gameObject.SetActive(false);
                    });
                    SoundManager.instance.fadeOutMusic(1);

                    updateGameSpeed();
                    // The score is cached only on the first lap, and continueEndlessMode restores
                    // it later.
                    if (endlessLap == 1) {
                        canvasManager.cacheEndlessScore();
                    }
                    canvasManager.setSeedColor(Color.yellow);
                    isCompletionPointCollected = true;
                } else {
                    TapBattle.EventManager.TriggerEvent(new GameEvent("GameComplete"));
                }
            }
        }

        /// <summary>
        /// Example: lap 1 gives 5 * 1.2 = 6 units per second, and the player's jump speed is scaled
        /// by the same factor.
        /// </summary>
        void updateGameSpeed() {
            gameSpeed = DEFAULT_GAME_SPEED * currentSpeedPercent;
			player.updateJumpingSpeed(currentSpeedPercent);
        }

		/// <summary>
		/// Two paths: after a continue, the ball is lowered and the music restarts (delayed when
		/// the seek point was before zero); otherwise it is a fresh start and the run timer resets.
		/// </summary>
		public void OnGameStart() {
            Debug.Log("====> GameManager.OnGameStart");
            if (isWaitingForContinueGame) {
                isWaitingForContinueGame = false;
                player.moveDownOnContinue(()=> {
                    startGame();
                    playBgOnContinue();
                    if (songData.isEncrypted)
                    {
                        if (delayedToStartMusic > 0)
                        {
                            // The tween id lets OnGameEnd cancel this delayed start if the game
                            // ends before it fires.
                            DOVirtual.DelayedCall(delayedToStartMusic, () =>
                            {
                                SoundManager.instance.playMp3();
                                delayedToStartMusic = 0;
                            }).SetId("delayed_music");
                        }
                        else
                        {
                            SoundManager.instance.playMp3();
                        }
                    }
                    isPlaying = true;
                    player.isStarted = true;
                });
            } else {
                Diamond.resetDiamondNeedContinue();
                player.moveDownOnStart();
                runningTime = 0;
            }
        }

        /// <summary>
        /// isPlaying and platformsPass are set only when something is subscribed to OnGameStarted.
        /// </summary>
        public void startGame() {
            Debug.Log("====> GameManager.startGame");
            if (OnGameStarted != null) {
                OnGameStarted();
                isPlaying = true;
                platformsPass = 0;
            }
            AdsManager.increasePlayingCounter();
        }

        /// <summary>
        /// Ends a run. The note under the ball is saved for a continue-anywhere, then the scene
        /// slides out before the summary or shop is shown. The music, tweens and completion point
        /// are reset at once, while the slide-out is still running.
        /// </summary>
        public void OnGameEnd() {
            OnGameEnded();
            comboLevel = 0;
            restoreJumpingSpeedAt = 0;
            isPlaying = false;
            // Stores the note of the platform the ball was on, so a continue without checkpoints
            // resumes there.
            noteIndexOnContinue = platformNoteMapping[platformRollingOn].noteIndex;
            if (!testBall) {
                this.startDisappearanceEffect(() => {
                    int percent = getCompleteNotePercent();
                    // A challenge run that ends below 3 % progress goes straight back to the
                    // challenge scene without a summary.
                    if (gameMode == GameManager.MODE_CHALLENGE && percent < 3) { //challenge mode - cancel
                        gobackToChallengeScene(this);
                    } else {
                        foreach (var plat in listPlatform) {
                            plat.SetActive(false);
                        }
                        foreach (var plat in listRapidPlatform) {
                            plat.SetActive(false);
                        }
                        // The summary is loaded additively, so this scene stays alive under it;
                        // platforms are hidden rather than destroyed.
                        SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/Summary", LoadSceneMode.Additive);
                    }

                    if (gameMode == GameManager.MODE_CHALLENGE) {
                        ChallengeHelper.saveSongCompletion(ChallengeScene.challengeData.challengeId, songData.songId, percent);
                    }
                });
            } else {
                // A test-ball run unloads the game scene and hands control back to whichever shop
                // is present.
                this.startDisappearanceEffect(() => {
                    string currentSceneName = GameSystem.currentTheme == Themes.Theme1 ? "TwistTheBall-PlatformJumper/Scene/TwistTheme1" : "TwistTheBall-PlatformJumper/Scene/TwistTheme2";

                    SceneManager.UnloadSceneAsync(currentSceneName);
                    if (FindObjectOfType<ShopScript>() != null) {
                        FindObjectOfType<ShopScript>().appearFromInGame(() => {
                            FindObjectOfType<ShopScript>().ShowDialogConfirmBuy();
                        });
                    } else {
                        FindObjectOfType<FreeShop>().startAppearanceEffect(() => {
                            FindObjectOfType<FreeShop>().ShowDialogConfirmBuy();
                        });
                    }
                });
                testBall = false;
            }

            firstPlatform.gameObject.SetActive(false);
            comboDirector.fillProgress(0);
            SoundManager.instance.stopMp3();
            SoundManager.instance.resetVelocity();
            SoundManager.instance.setMusicSpeed(1);

            completionPoint.SetActive(false);
            // Detached from its platform so pooling or destroying platforms does not take it
            // along.
            completionPoint.transform.parent = null;
            
            currentHeadLengthOnContinue = 0;

            DOTween.Kill("delayed_music");

            // Play time is added only once per run because ingameStartTime is set back to 0.
            if (ingameStartTime > 0)
            {
                float ingameTime = Time.realtimeSinceStartup - ingameStartTime;
                ingameStartTime = 0;
                UserProperties.ingameTime += ingameTime;
            }
        }

        /// <summary>
        /// Updates the challenge record for whichever of the three songs was played. The best score
        /// rises only on a higher score, and the completion value changes only when the finish was
        /// reached and the stored value is lower. Something is uploaded only when either changed.
        /// </summary>
        public static void gobackToChallengeScene(GameManager gameManager) {
            var challenge = ChallengeScene.challengeData;
            var score = gameManager.canvasManager.getPoint();
            int completion = -1;
            if (challenge.myRecord == null) {
                challenge.myRecord = new MyRecord();
            }
            var isNewRecord = false;
            if (songData.songId.Equals(challenge.song1.songId)) {
                if (score > challenge.myRecord.score1) {
                    challenge.myRecord.score1 = score;
                    isNewRecord = true;
                }
                if (gameManager.isCompletionPointCollected && challenge.completion < 1) {
                    completion = 1;
                }
            } else if (songData.songId.Equals(challenge.song2.songId)) {
                if (score > challenge.myRecord.score2) {
                    challenge.myRecord.score2 = score;
                    isNewRecord = true;
                }
                if (gameManager.isCompletionPointCollected && challenge.completion < 12) {
                    completion = 12;
                }
            } else if (songData.songId.Equals(challenge.song3.songId)) {
                if (score > challenge.myRecord.score3) {
                    challenge.myRecord.score3 = score;
                    isNewRecord = true;
                }
                if (gameManager.isCompletionPointCollected && challenge.completion < 123) {
                    completion = 123;
                }
            }
            print("goback to challenge scene: isNewRecord = " + isNewRecord + ", completionPoint = " + completion);
            if (completion != -1) {
                challenge.completion = completion;
            }

            if (isNewRecord || completion != -1) {
                // With no existing record list the second update call is used, otherwise the
                // first.
                if (challenge.records == null || challenge.records.Count == 0) {
                    ParseClient.updateChallengeRecord_v2(challenge.challengeId, challenge.myRecord, completion);
                } else {
                    ParseClient.updateChallengeRecord(challenge.challengeId, challenge.myRecord, completion);
                }
            }
            // A new score resyncs the leaderboard; a completion change alone only updates the
            // local cache.
            if (isNewRecord) {
                ChallengeHelper.resyncMyRecordToLeaderboard(challenge);
            } else if (completion != -1) {
                ChallengeHelper.cacheChallengeData(challenge);
            }

            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/ChallengeScene");
        }

        void Update()
        {
            if (isPlaying)
            {
                runningTime += Time.deltaTime;
            }
        }

        public static void setGameMode(int mode) {
            GameManager.gameMode = mode;
        }

        public static int getGameMode() {
            return GameManager.gameMode;
        }

        float musicLatency;//time synchronize light cube and music
        public AudioClip audioOnCollectDiamond, audioOnCompleteGame, audioOnCollectCheckPoint;
        /// <summary>
        /// Prepares the chart before Start runs. Music latency defaults to 0.25 s with the
        /// superpowered audio path and 0.4 s without it, unless a saved value exists.
        /// </summary>
        void Awake() {
            GameSystem.currentScene = "Ingame";
            musicLatency = PlayerPrefs.GetFloat("music_latency", SoundManager.instance.supportSuperpowered ? 0.25f : 0.4f);
            if (Utils.isPlayInTheFirstTime()) {
                Utils.setPlayedInTheFirstTime();
            }
            renderedNoteIndex = -1;

            initHeadLengthOnContinue();

            var songFile = string.Empty;
            // No songData means endless mode, with placeholder file and id values.
            if (songData != null) {
                songFile = songData.file;
            } else {
                songData = new SongData();
                songData.file = SongData.END_LESS;
                songData.songId = SongData.END_LESS;
                GameManager.gameMode = GameManager.MODE_ENDLESS;
            }
            if (gameMode == GameManager.MODE_CHALLENGE) {
                canvasManager.hideCheckpointStar();
            }
            if (gameMode == GameManager.MODE_NOMAL || gameMode == GameManager.MODE_CHALLENGE) {
                gameSpeed = DEFAULT_GAME_SPEED;
                // For normal and challenge modes, chart-dependent setup only runs for encrypted
                // songs; a failed load shows an error and returns to the song book, skipping the
                // rest of Awake.
                if (songData.isEncrypted) {
                    try {
                        song = SongModel.Song.fromEncryptedFile(this, songData);
                    } catch {
                        Debug.Log("====> GameManager.Awake");
                        DialogUtil.showDialogConfirm(
                            LeanLocalization.GetTranslationText("error"),
                            LeanLocalization.GetTranslationText("network_error_msg"),
                            LeanLocalization.GetTranslationText("ok")
                        ).setOnDismissed(() => {
                            StartCoroutine(gobackToSongBookScene());
                        });
                        return;
                    }
                    // The EM scan uses gameSpeed, so it has to follow the speed reset above.
                    mainTrack = song.tracks[SongModel.Song.mainTrackIndex];
                    initPlayedBackgroundNote();
                    findEMPlatforms();
                    canvasManager.initProgressBar();
                    SoundManager.instance.loadSong(songData, false);
                }
                renderedNoteIndex = -1;
            } else {
                gameSpeed = DEFAUL_GAME_SPEED_ENDLESS_MODE;
				genNewEndlessSong();
            }

            checkPlayInTheFirstTime();
            platformNoteMapping = new Dictionary<int, PlatformData>();		
            comboPositionMapping = new Dictionary<int, float>();			
			player.onJump = onPlayerJump;
			player.dlg_onJumpDone = onPlayerJumpDone;
			showComboHolder = true;
			player.freePlay = true;
            // Computed once with the speed current at Awake, so later speed changes do not move
            // the combo targets.
            distanceOverAnimation = player.animationTime * gameSpeed;

            comboHolderPrefab = Resources.Load("ComboHolder 2") as GameObject;

			endLessModeDistanceExtend = endLessModeDistanceExtendDefault;

            headLength = RemoteConfig.getInstance().getPlatformHeadExpansion();
            tailLength = RemoteConfig.getInstance().getPlatformTailExpansion();

            // Challenge mode always continues from the last note, and normal mode does too when
            // the remote config allows revive anywhere; otherwise continues go back to the last
            // checkpoint.
            continueAtCheckpoint = !(gameMode == GameManager.MODE_CHALLENGE || RemoteConfig.getInstance().getConfigReviveAnywhere());

            enableEndlessMode = RemoteConfig.getInstance().getConfigEnableEndlessMode();
            player.setStartPosition();
        }

        IEnumerator gobackToSongBookScene() {
            yield return new WaitForSeconds(0.5f);
            GradientController.instance.switchToColorSceneResult();
            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/Songbook");
        }

        void checkPlayInTheFirstTime() {
            if (PlayerPrefs.GetInt("unlimit_continue_for_free", 0) == 0) {
                PlayerPrefs.SetInt("unlimit_continue_for_free", 1);
                PlayerPrefs.Save();
            }
        }

        int enableHeadOnContinue;
        /// <summary>
        /// Reads the continue-head settings. Type 0 disables the head; type 1 tints the head
        /// material to 30 % opacity and any other non-zero type to fully opaque white.
        /// </summary>
        void initHeadLengthOnContinue() {
            enableHeadOnContinue = RemoteConfig.getInstance().getTypeHeadLengthOnContinue();
            headLengthOnContinue = RemoteConfig.getInstance().getHeadLengthOnContinue();            
            decrementPerPlatformOnContinue = RemoteConfig.getInstance().getDecrementPerPlatformOnContinue();
            currentHeadLengthOnContinue = enableHeadOnContinue == 0 ? 0 : 0;
            if (enableHeadOnContinue != 0)
            {
                float alpha = 1f;
                if (enableHeadOnContinue == 1) {// mode = show with high opacity,
                    alpha = 0.3f;
                }
                CSPlatformMaterial.SetColor("_Color", Utils.setAlpha(Color.white, alpha));
            }
        }

        #region StartLogo
        void setupAppearanceValues() {
            // The camera slides 60 units vertically for the appearance and disappearance effects.
            int moveYDistance = 60;
            cameraPosYIn = mainCam.localPosition.y;
            cameraPosYOut = cameraPosYIn + moveYDistance;
            canvasManager.setAppearanceValues();
        }

        public void setDisappeared() {
            Vector3 newVec = mainCam.localPosition;
            newVec.y = cameraPosYOut;
            mainCam.localPosition = newVec;
        }

        /// <summary>
        /// Jumps the camera out, then tweens it back in over 0.35 s, calling onComplete when it
        /// lands.
        /// </summary>
        public void startAppearanceEffect(TweenCallback onComplete) {
            Debug.Log("====> Summary.callback333");
            setDisappeared();
            moveIn(onComplete);
            canvasManager.moveIn();
        }

        void moveIn(TweenCallback onComplete) {
            mainCam.DOLocalMoveY(cameraPosYIn, 0.35f).OnComplete(onComplete);
        }

        /// <summary>
        /// Slides the canvas and the camera out together; only the camera tween carries the
        /// callback.
        /// </summary>
        void startDisappearanceEffect(TweenCallback onComplete) {
            canvasManager.moveOut();
            moveOut(onComplete);
        }

        void moveOut(TweenCallback onComplete) {
            mainCam.DOLocalMoveY(cameraPosYOut, 0.35f).OnComplete(onComplete);
        }
        #endregion

        /// <summary>
        /// Marks runs of short gaps. Example with threshold 0.2 and note times 0, 0.1, 0.2, 0.25,
        /// 1.0: notes 0 and 1 are both short, so the inner loop adds 0, 1 and 2, stops at note 3
        /// (gap 0.75), and resumes scanning at 4. A single short gap not followed by another is
        /// skipped.
        /// </summary>
        void findEMPlatforms() {
            minPlatformLength = songData.EMThreshold * gameSpeed;
            Log("minPlatformLength = " + minPlatformLength);
            for (var i = 0; i < mainTrack.notes.Count - 2; ) {
                if (isEMPlatform(i) && isEMPlatform(i + 1)) {
                    for (var j = i; j < mainTrack.notes.Count - 1; j++) {
                        if (isEMPlatform(j)) {
                            EMPlatformIndexes.Add(j);
                            i = j + 1;
                        } else {
                            i = j + 1;
                            break;
                        }
                    }
                } else {
                    i++;
                }
            }
        }

        bool isEMPlatform(int noteIndex) {
            // Requires noteIndex + 1 to be a valid note; both loops above stop early enough for
            // this.
            return mainTrack.notes[noteIndex + 1].time - mainTrack.notes[noteIndex].time < songData.EMThreshold;
        }

        /// <summary>
        /// Track 0 has no entry; every other track starts at -1.
        /// </summary>
        void initPlayedBackgroundNote() {
            playedBgNoteIndexes = new Dictionary<int, int>();
            for (var i = 0; i < song.tracks.Count; i++) {
                if (i != 0) {
                    playedBgNoteIndexes[i] = -1;
                }
            }
        }

        /// <summary>
        /// Draws a random song from the pool and removes it, so it cannot repeat until the pool
        /// refills. Each entry holds the resource name at position 0 and the track index at
        /// position 1.
        /// </summary>
        void genNewEndlessSong() {
            if (endlessSongData == null || endlessSongData.Count == 0) {
                endlessSongData = new List<object[]>();
                endlessSongData.AddRange(SongData.endlessSongData);
            }
            var songAssetPath = "";
            var endlessSongIndex = Random.Range(0, endlessSongData.Count);
            songAssetPath = "SongEndless/" + endlessSongData[endlessSongIndex][0];
            var trackIndex = (int)endlessSongData[endlessSongIndex][1];
            endlessSongData.RemoveAt(endlessSongIndex);
            Log("next endless song: " + songAssetPath);
            var asset = Resources.Load(songAssetPath) as TextAsset;
            var jsonString = asset.text;
            // Parsing runs off the main thread. `mainTrack` is set from it only for the first
            // endless song; later songs wait in `nextTrack`. The main thread joins the parse before
            // it takes the new track, so it never reads one half written.
            endlessSongParser = new System.Threading.Thread(() => {
                song = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<SongModel.Song>(jsonString);
                nextTrack = song.tracks[trackIndex];
                if (endlessModePlayNoteIndex < 0) {
                    endlessModePlayNoteIndex = 0;
                    mainTrack = nextTrack;
                    endLessGenTrack = mainTrack;
                }
            });
            // The thread is stored so the spawner and Start can join it before reading its
            // results.
            endlessSongParser.Start();

        }

        /// <summary>
        /// Clears all checkpoint, score and diamond progress. Only normal mode rebuilds the lane
        /// here.
        /// </summary>
        void onRestart() {
            GameSystem.currentScene = "Ingame";
            endlessModeContinueCount = 0;
            timeContinue = 0;
            checkpointNoteIndex = 0;
            checkpoint = 0;
            checkpointScore = 0;
            comingNoteIndex = 0;
            lastIndexHasDiamond = 0;
            showComboHolder = true;
            player.freePlay = true;
            
            canvasManager.hideScore();
            fadeInPlayer();
            if (gameMode == GameManager.MODE_NOMAL) {
				initGame();
                restartGame();
			}

            DiamondUIDirector.updateAllObjects();
        }

        /// <summary>
        /// Resets speed, combo count and continue head; the progress stars survive when
        /// resetProgressBar is false, as in the endless continue.
        /// </summary>
        void initGame(bool resetProgressBar = true) {
            gameSpeed = DEFAULT_GAME_SPEED;
            cameraMenu.GetComponent<Camera>().enabled = true;
            comboSoundIndex = 0;
            currentHeadLengthOnContinue = 0;
            if (resetProgressBar)
                canvasManager.resetProgressStar();
        }

        /// <summary>
        /// Tears down and rebuilds the lane. Spawned platforms are destroyed, not pooled, and
        /// StopAllCoroutines ends the old spawner before startRenderPlatforms starts a fresh one,
        /// since two would race on spawnCount. The mapping is cleared because keys restart from 2.
        /// </summary>
        void restartGame() {
			lastCheckpoint = 0;
            lastScore = 0;
            continueCount = 0;
            player.isStarted = false;

            numCollectedDiamonds = 0;
            maxComboLevelReached = 0;
            isCompletionPointCollected = false;


            foreach (var plat in listPlatform) {
                Destroy(plat);
            }
            foreach (var plat in listRapidPlatform) {
                Destroy(plat);
            }
            StopAllCoroutines();
            listPlatform.Clear();
            listRapidPlatform.Clear();
            platformNoteMapping.Clear();
            initPlayedBackgroundNote();
			player.transformParent.position = player.parentOriginalPos;
			player.transformParent.eulerAngles = new Vector3(0, 0, 0);
			player.setStartPosition();
            spawnCount = 1;
            positionCube = 0;
            lastDistanceChannel = 0;
            renderedNoteIndex = -1;
            endlessLap = 0;
            currentSpeedPercent = 1;
            firstPlatform.gameObject.SetActive(true);
            endOfLastPlatform = firstPlatform.position.z + firstPlatform.GetChild(0).localScale.z / 2;
            startRenderPlatforms();
            canvasManager.gettingReady();
            canvasManager.setSeedColor(Color.white);
            canvasManager.setPoint(checkpointScore);
            canvasManager.setValueToProgressBar(0);
        }

        /// <summary>
        /// Resumes after a revive. Once every checkpoint has been taken in a lap, or in challenge
        /// mode, it switches to the endless continue. Otherwise it rebuilds a 12-unit first
        /// platform at the resume note, hides every other platform, moves the ball 10 units back
        /// from its end, seeks the music, and lets the spawner carry on from that note.
        /// </summary>
        void onContinueNormalMode() {
            Log("lap = " + endlessLap + ": checkpoint: " + checkpoint);
            if (endlessLap > 0) {
                if (checkpoint == 3 || gameMode == GameManager.MODE_CHALLENGE) {
                    continueEndlessMode();
                    return;
                }
            }
            GameSystem.currentScene = "Ingame";
            int noteIndex = 0;
            continueCount++;
            lastCheckpoint = checkpoint;
            lastScore = Mathf.Max(lastScore, canvasManager.getPoint());
            canvasManager.showScore();
            if (endlessLap > 0) {
                endlessLap = 0;
                currentSpeedPercent = 1f;
                // Leaving an endless lap moves the key counter on to 10.
                spawnCount = 10;
            }

            // Example: a checkpoint at note 40 resumes with platforms from note 41, while
            // comingNoteIndex 40 keeps progress at the checkpoint.
            if (continueAtCheckpoint) {
                noteIndex = checkpointNoteIndex + 1;
                comingNoteIndex = checkpointNoteIndex;
            } else {
                noteIndex = (int)noteIndexOnContinue;
                comingNoteIndex = noteIndex - 1;
            }
            lastIndexHasDiamond = comingNoteIndex;

            Camera.main.transform.DOLocalMoveX(0, 0.6f).SetEase(Ease.OutQuad).OnComplete(delegate() {
                DOVirtual.DelayedCall(0.5f, () => {
                    fadeInPlayer();
                    FindObjectOfType<InputTouch>().OnGameContinue();
                    isWaitingForContinueGame = true;
                    if (songData.isEncrypted)
                    {
                        delayedToStartMusic = 0;
                        // Seeks 2 s before the resume note plus latency. Example: note at 1.5 s
                        // with latency 0.4 gives -0.1, so the music seeks to 0 and starts 0.1 s
                        // later in OnGameStart.
                        float musicTime = mainTrack.notes[noteIndex].time - timeLoopbackOnRestart + musicLatency;
                        if (musicTime < 0)
                        {
                            delayedToStartMusic = -musicTime;
                            SoundManager.instance.seekTo(0);
                        }
                        else
                        {
                            SoundManager.instance.seekTo(musicTime);
                        }
                    }
                }, true);
            });
            gameSpeed = DEFAULT_GAME_SPEED;
            cameraMenu.GetComponent<Camera>().enabled = true;
            comboSoundIndex = 0;
            positionCube = 0;
            lastDistanceChannel = 0;
            Transform firstPlatformOnContinue = SpawnPlatform(firstPlatformLengthOnRestart, noteIndex);
            // Uses the mapping entry SpawnPlatform has just written; its channel is still the
            // default because positionCube was reset above.
            setPlatformPositionByTwistMode(firstPlatformOnContinue, platformNoteMapping[spawnCount]);
            createComboHolder(firstPlatformOnContinue, noteIndex);
            firstPlatformOnContinue.Find("ComboHolder").gameObject.SetActive(true);
            firstPlatformOnContinue.GetChild(0).gameObject.SetActive(true);
            findPlatformRollingOn(spawnCount);

            int i;
            for (i = 0; i < listPlatform.Count; i++) {
                if (!listPlatform[i].Equals(firstPlatformOnContinue.gameObject)) {
                    listPlatform[i].SetActive(false);
                }
            }

            currentHeadLengthOnContinue = enableHeadOnContinue == 0 ? 0 : headLengthOnContinue;//reset head length

            // If the spawner had already finished the chart, it has stopped, so it is started
            // again; otherwise the running spawner simply continues from the new index.
            if (renderedNoteIndex >= mainTrack.notes.Count - 1) {
                renderedNoteIndex = noteIndex - 1;
                StartCoroutine(CoroutSpawnCube());
            } else {
                renderedNoteIndex = noteIndex - 1;
            }

            var playerPos = player.transformParent.position;
            var firstPlatformPos = firstPlatformOnContinue.position;
            // Places the ball two seconds of travel before the far end of the first platform,
            // offset by the player's own local z and a further 0.3.
            playerPos.z = firstPlatformPos.z + firstPlatformOnContinue.GetChild(0).localScale.z / 2 - timeLoopbackOnRestart * gameSpeed - player.originalPosition.z;
            playerPos.z = playerPos.z - 0.3f;
            playerPos.x = 0;
            player.transformParent.position = playerPos;
            player.transformParent.eulerAngles = new Vector3(0, 0, 0);
            player.setStartPosition();

            if (itemManager != null) {
                if (endlessLap == 0//if not endless
                    && isCheckPoint(comingNoteIndex)) {
                    itemManager.addNewItemCheckPoint(firstPlatformOnContinue.gameObject, noteIndex, 0);
                }
            }

            if (continueAtCheckpoint) {
                canvasManager.setPoint(checkpointScore);
            }
            float percentProgress = mainTrack.notes[noteIndex].time / mainTrack.notes[mainTrack.notes.Count - 1].time;
            canvasManager.setValueToProgressBar(percentProgress);
            DiamondUIDirector.updateAllObjects();
            canvasManager.readyToTap();
        }

        void playBgOnContinue() {
        }

        /// <summary>
        /// Reports 100 once an endless lap began after all checkpoints, or in challenge mode;
        /// otherwise the percent of the coming note, and 0 before the first note.
        /// </summary>
        public int getCompleteNotePercent() {
            if (endlessLap > 0) {
                if (checkpoint == 3 || gameMode == GameManager.MODE_CHALLENGE) {
                    return 100;
                }
            }
            int progress = getPercentOfNote(comingNoteIndex);
            return comingNoteIndex <= 0 ? 0 : progress;
        }

        /// <summary>
        /// Example: a note at 30 s in a chart ending at 120 s gives 25. An index past the end gives
        /// 100, and 100 drops to 99 unless all three checkpoints were taken.
        /// </summary>
        int getPercentOfNote(int noteIndex) {
            var percent = 0;
            if (noteIndex < mainTrack.notes.Count) {
                var currentTime = mainTrack.notes[noteIndex].time;
                var totalTime = mainTrack.notes[mainTrack.notes.Count - 1].time;
                percent = (int)(100 * (currentTime / totalTime));
            } else {
                percent = 100;
            }

            if (percent > 100) percent = 100;
            if (checkpoint != 3 && percent == 100) {
                percent = 99;
            }
            return percent;
        }

        /// <summary>
        /// A zero gap is reported as 1, and any exception inside the calculation gives 0.
        /// </summary>
        public int getPercentToNextCheckPoint() {
			int progressToReturn = 0;
            try {
                var progress = getCompleteNotePercent();
                var checkPointNotePercent = getPercentOfNote(mainTrack.checkPoints[checkpoint]);
                progressToReturn = checkPointNotePercent - progress;
                if (progressToReturn == 0) progressToReturn = 1;
            } catch {
                progressToReturn = 0;
            }
            return progressToReturn;
        }

        void onPlayerJump(int direction) {
            if (gameMode == GameManager.MODE_NOMAL || gameMode == GameManager.MODE_CHALLENGE) {
                onPlayerJumpNomalMode(direction);
            } else {
                onPlayerJumpEndLessMode();
            }
        }

        /// <summary>
        /// Casts 10 units down from the ball and uses the first hit named "Cube0". Its parent's
        /// name is the spawn key, with CubeStart read as 2. That key gives the note just left,
        /// which drives progress, the perfect check, the platform animation and a jump event.
        /// </summary>
        void onPlayerJumpNomalMode(int direction) {
            Vector3 down = player.transform.TransformDirection(Vector3.down);
            RaycastHit[] hits = Physics.RaycastAll(player.transform.position, down, 10);
            int i = 0;
            for (; i < hits.Length; i++) {
                if (hits[i].transform.name.Equals("Cube0")) {
                    var platform = hits[i].transform.parent;
                    var platformName = "";
                    if (platform.name.Equals("CubeStart")) {
                        platformName = "2";
                    } else {
                        platformName = platform.name;
                    }
                    var id = int.Parse(platformName);
                    comingNoteIndex = platformNoteMapping[id].noteIndex;

                    // The last note has no next note, so its range runs to the song duration
                    // instead.
                    if (comingNoteIndex < mainTrack.notes.Count - 1) {
                        var startNote = mainTrack.notes[comingNoteIndex];
                        var endNote = mainTrack.notes[comingNoteIndex + 1];
                        playBackgroundNote(startNote.time, endNote.time);
                    } else if (comingNoteIndex == mainTrack.notes.Count - 1) {
                        var startNote = mainTrack.notes[comingNoteIndex];
                        playBackgroundNote(startNote.time, song.duration);
                    }
                    createProgressSeed(direction, platform, id);
                    var checkCombox = checkComboxNormalMode(comingNoteIndex);
                    platform.GetComponent<AnimationCube>().onJumpOut(player.transform, checkCombox);
                    EventManager.TriggerEvent(new PlayerJumpingEvent(direction, checkCombox));
                    break;
                }
            }
        }

		/// <summary>
		/// The jump counts as perfect when the ball is within ±0.3 of the stored target; a target
		/// of 50 accepts 49.7 &lt; z &lt; 50.3. A miss or a note without a target resets the streak
		/// to 0. The level is recomputed every time, but onComboChange fires only when it changes.
		/// </summary>
		bool checkComboxNormalMode(int noteIndex) {
            var complete = false;
            if (comboPositionMapping.ContainsKey(noteIndex)) {
                var targetPos = comboPositionMapping[noteIndex];
                var currentDistance = player.transform.position.z;
                var max = targetPos + comboDistance / 2;
                var min = targetPos - comboDistance / 2;
                if (currentDistance > min && currentDistance < max) {
                    comboSoundIndex++;
                    comboDirector.fadeInComboGain(comboSoundIndex + 1);
                    checkAchievementPerfectInARow(comboSoundIndex);
                    complete = true;
                } else {
                    comboSoundIndex = 0;
                }
            } else {
                comboSoundIndex = 0;
            }
            comboDirector.fillProgress(comboSoundIndex);
            int i = 0;
            for (; i < comboLevels.Count; i++) {
                if (comboSoundIndex < comboLevels[i])
                    break;
            }
            if (i != comboLevel) {
                onComboChange(i);
            }
            return complete;
        }

        /// <summary>
        /// Before the first lap ends, or until all checkpoints are taken, a progress seed shows the
        /// note's time fraction; after that a point seed is used.
        /// </summary>
        void createProgressSeed(int direction, Transform platform, int id) {
            if (endlessLap == 0 || checkpoint < 3) {
                float progress = mainTrack.notes[comingNoteIndex].time / mainTrack.notes[mainTrack.notes.Count - 1].time;
                canvasManager.createProgressSeed(progress);
            } else {
                canvasManager.createPointSeed();
            }
        }

        /// <summary>
        /// Sets jump time from the run of short gaps that begins at noteIndex. Example: run indexes
        /// 10 to 15 with times 5.0 and 6.0 give 5 steps, an average of 0.2 s, so the jump takes 0.2
        /// * 0.8 = 0.16 s until note 13. Runs of 3 steps or fewer keep the default time until the
        /// run's last note.
        /// </summary>
        void updateJumpingSpeed(int noteIndex) {
            if (noteIndex < restoreJumpingSpeedAt) {
                return;
            } else if (noteIndex == restoreJumpingSpeedAt) {
                player.animationTime = GameManager.INCREASED_SPEED_STEP;
                restoreJumpingSpeedAt = 0;
            }

            var startIndex = EMPlatformIndexes.IndexOf(noteIndex);
            if (startIndex < 0) {
                player.animationTime = GameManager.INCREASED_SPEED_STEP;
                return;
            }

            var endIndex = startIndex;
            for (; endIndex < EMPlatformIndexes.Count - 1; endIndex++) {
                if (EMPlatformIndexes[endIndex + 1] - EMPlatformIndexes[endIndex] != 1)
                    break;
            }
            Log("startIndex = " + startIndex + ", endIndex = " + endIndex);
            var numberOfPlatforms = endIndex - startIndex;
            if (numberOfPlatforms > 3) {
                var time = mainTrack.notes[EMPlatformIndexes[endIndex]].time - mainTrack.notes[EMPlatformIndexes[startIndex]].time;
                var avgTimeBetweenEMs = time / numberOfPlatforms;
                var multiplier = 0.8f;
                if (avgTimeBetweenEMs >= 0.25f)
                    multiplier = 0.6f;
                player.animationTime = avgTimeBetweenEMs * multiplier;
                restoreJumpingSpeedAt = EMPlatformIndexes[endIndex] - 2;
            } else {
                player.animationTime = GameManager.INCREASED_SPEED_STEP;
                restoreJumpingSpeedAt = EMPlatformIndexes[endIndex];
            }
        }
        
        void createTakeoffEffect(Transform platform) {
        }

        /// <summary>
        /// Called when a jump lands. It accepts a hit named "Cube0" or "Cube1", tells the platform,
        /// shows an attached completion point, and updates the rolling platform. It returns whether
        /// a platform was found.
        /// </summary>
        bool onPlayerJumpDone() {
            Vector3 down = player.transform.TransformDirection(Vector3.down);
            RaycastHit[] hits = Physics.RaycastAll(player.transform.position, down, 10);
            for (int i = 0; i < hits.Length; i++) {
                if (hits[i].transform.name.Equals("Cube0") || hits[i].transform.name.Equals("Cube1")) {
                    var platform = hits[i].transform.parent;
                    platform.GetComponent<AnimationCube>().onJumpIn(player.transform);
                    if (platform.GetComponent<AnimationCube>().completionPoint != null) {
                        platform.GetComponent<AnimationCube>().completionPoint.GetComponent<EndlessCheckPoint>().show();
                    }

                    // Renaming CubeStart to "2" lets the start platform parse like the spawned
                    // ones.
                    int id = int.Parse(platform.name.Replace("CubeStart", "2"));
                    findPlatformRollingOn(id);
                    if (tutorialObjects != null) {
                        // Tutorial prompts 1 and 2 appear on landing at platforms 5 and 6;
                        // platform 7 marks the tutorial as done and drops the references.
                        if (id == 5 || id == 6) {
                            var idTut = id == 5 ? 1 : 2;
                            tutorialObjects[idTut].SetActive(true);
                            tutorialObjects[idTut].GetComponent<TutorialController>().fadeIn();
                        }
                        if (id == 7) {
                            TutorialController.setLaunchedTutorial(true);
                            tutorialObjects = null;
                        }
                    }
                    // A pending twist switch is cleared on every tenth platform key.
                    if (id % 10 == 0) {
                        switchingTwistMode = false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Toggles between twist and flat layouts. Channels are shifted so the ball's platform
        /// becomes channel 0, and each active numbered platform tweens to its new layout. The delay
        /// grows with distance from the ball: a platform three keys ahead waits two jump times.
        /// </summary>
        void switchTwistMode() {
            var children = new List<Transform>();
            foreach (Transform child in transform) {
                if (child.gameObject.activeInHierarchy) {
                    try {
                        // Only children whose names parse as numbers are platforms; the rest are
                        // skipped through the exception.
                        var id = int.Parse(child.name);
                        children.Add(child);
                    } catch {
                    }
                }
            }

            var currentPlatformData = platformNoteMapping[platformRollingOn];
            var diffPosition = currentPlatformData.distanceChannel;

            print("switch diff = " + diffPosition + ", current mode = " + twistMode);
            positionCube -= diffPosition;
            lastDistanceChannel -= diffPosition;

            if (twistMode == TwistMode.Twist) {
                player.transformParent.eulerAngles = Vector3.zero;
                for (var j = 0; j < children.Count; j++) {
                    var platform = children[j];
                    var id = int.Parse(platform.name);
                    var modeData = platformNoteMapping[id];
                    modeData.distanceChannel -= diffPosition;
                    setPlatformPositionByTwistMode(platform, modeData);

                    var delayTime = Mathf.Max(Mathf.Abs(id - platformRollingOn) - 1, 0) * player.animationTime;
                    platform.DOLocalMoveX(modeData.distanceChannel * platformSpaceFlatMode, player.animationTime).SetDelay(delayTime);
                    platform.DOLocalRotate(Vector3.zero, player.animationTime).SetDelay(delayTime);
                }
                twistMode = TwistMode.Flat;
            } else if (twistMode == TwistMode.Flat)  {
                player.transformParent.localPosition -= Vector3.right * player.transformParent.localPosition.x;
                for (var j = 0; j < children.Count; j++) {
                    var platform = children[j];
                    var id = int.Parse(platform.name);
                    var modeData = platformNoteMapping[id];
                    modeData.distanceChannel -= diffPosition;
                    setPlatformPositionByTwistMode(platform, modeData);
                    var delayTime = Mathf.Max(Mathf.Abs(id - platformRollingOn) - 1, 0) * player.animationTime;
                    platform.DOLocalMoveX(0, player.animationTime).SetDelay(delayTime);
                    platform.DOLocalRotate(Vector3.forward * modeData.distanceChannel * 45, player.animationTime).SetDelay(delayTime);
                }
                twistMode = TwistMode.Twist;
            } 
        }

        /// <summary>
        /// A negative index selects the starting platform. That is key 4 in endless mode, which
        /// spawns three lead-in platforms, or when the first note is after time 0, which adds one;
        /// otherwise it is key 3.
        /// </summary>
        void findPlatformRollingOn(int platformIndex) {
            if (platformIndex < 0) {
                if (gameMode == GameManager.MODE_ENDLESS) {
                    platformRollingOn = 4;
                } else {
                    platformRollingOn = mainTrack.notes[0].time > 0 ? 4 : 3;
                }

            } else {
                var currentPlatformNoteIndex = platformNoteMapping[platformIndex].noteIndex;
                var currentNoteList = gameMode == GameManager.MODE_ENDLESS ? endLessGenTrack.notes : mainTrack.notes;
                // Note 0 and out-of-range notes fall back to the starting platform. Not in endless
                // mode, where every chart numbers its notes from 0 again: there the ball is on the
                // platform it landed on.
                if (gameMode != GameManager.MODE_ENDLESS && (currentPlatformNoteIndex == 0 || currentPlatformNoteIndex >= currentNoteList.Count)) {
                    platformRollingOn = mainTrack.notes[0].time > 0 ? 4 : 3;

                } else {
                    platformRollingOn = platformIndex;
                }

            }
        }

        /// <summary>
        /// Advances the played note, and when the current track runs out swaps to the parsed
        /// nextTrack and raises speed by 0.5. It then scores the jump against the platform under
        /// the ball.
        /// </summary>
        void onPlayerJumpEndLessMode() {
            endlessModePlayNoteIndex++;
            if (endlessModePlayNoteIndex >= mainTrack.notes.Count) {
                endlessModePlayNoteIndex = 0;
                mainTrack = nextTrack;
                gameSpeed += speedUpEndless;
                Log("endless track played, speed = " + gameSpeed);
            }

            RaycastHit hit;
            Vector3 down = player.transform.TransformDirection(Vector3.down);
            Physics.Raycast(player.transform.position, down, out hit, 10);
            var currentPlatform = hit.transform.parent;
            checkCombox(currentPlatform);
            platformsPass++;
        }

        /// <summary>
        /// Endless perfect check: the target is half a jump short of the platform's far end.
        /// Example: far end at 60 with a jump distance of 0.8 gives a window of 59.3 to 59.9.
        /// </summary>
        void checkCombox(Transform platform) {
            float targetPos;
            targetPos = platform.position.z + platform.GetChild(0).localScale.z / 2;
            float max = targetPos - distanceOverAnimation / 2 + comboDistance / 2;
            float min = targetPos - distanceOverAnimation / 2 - comboDistance / 2;
            float currentDistance;
            currentDistance = player.transform.position.z;
            if (currentDistance > min && currentDistance < max) {
                comboSoundIndex++;
                comboDirector.fadeInComboGain(comboSoundIndex + 1);
                checkAchievementPerfectInARow(comboSoundIndex);
            } else {
                comboSoundIndex = 0;
            }
            comboDirector.fillProgress(comboSoundIndex);

            int i = 0;
            for (; i < comboLevels.Count; i++) {
                if (comboSoundIndex < comboLevels[i])
                    break;
            }
            if (i != comboLevel) {
                onComboChange(i);
            }
        }

        /// <summary>
        /// The level is clamped to 0..3, and background cubes move at 2 * (level + 1). The best
        /// level of the run is kept for reporting.
        /// </summary>
        void onComboChange(int combo) {
            comboLevel = Mathf.Clamp(combo, 0, 3);//0 khi mat combo
            EventManager.TriggerEvent(new ComboGainEvent(comboLevel));
            bgCubeSpeed = BG_CUBE_DEFAULT_SPEED * (comboLevel + 1);
            if (combo > maxComboLevelReached) {
                maxComboLevelReached = combo;
            }
        }

        /// <summary>
        /// Fires only at exactly 5, 10 or 30 perfects in a row, and only if that achievement is
        /// still at local level 0.
        /// </summary>
        void checkAchievementPerfectInARow(int numPerfect) {
            if (numPerfect == 5 && Achievements.get_5_perfects_in_a_row.getLocalLevel() == 0){
                AchievementHelper.unlockAchievement("perfect_5");
            } else if (numPerfect == 10 && Achievements.get_10_perfects_in_a_row.getLocalLevel() == 0){
                AchievementHelper.unlockAchievement("perfect_10");
            } else if (numPerfect == 30 && Achievements.get_30_perfects_in_a_row.getLocalLevel() == 0){
                AchievementHelper.unlockAchievement("perfect_30");
            }
        }

        void playBackgroundNote(float minTime, float maxTime) {
        }

        /// <summary>
        /// Starts the spawner, points platformRollingOn at the start platform, and arms input;
        /// restart and continue rely on this single entry point.
        /// </summary>
        internal void startRenderPlatforms() {
            StartCoroutine(CoroutSpawnCube());
            findPlatformRollingOn(-1);
            canvasManager.readyToTap();
            GameObject.FindGameObjectWithTag("InputTouch").GetComponent<InputTouch>().OnGameStarted();
        }

        /// <summary>
        /// Creates one platform whose gap starts at endOfLastPlatform. Example: end 10, distance 2,
        /// head 0.6, tail 0.4 give a cube 3 long centred at 10.9, spanning 9.4 to 12.4, after which
        /// the end moves to 12. A platform clamped to the minimum length is drawn from the rapid
        /// pool and keeps the prefab's size.
        /// </summary>
        public Transform SpawnPlatform(float distance, int noteIndex) {
            distance += basicLength;
            calculateExpansionLength(noteIndex - 1);
            float newDistance = Mathf.Max(distance, minPlatformLength);
            // Rapid platforms are not used for note 0 or while a continue head still applies to
            // this note.
            bool isRapidPlatform = newDistance == minPlatformLength && noteIndex > 0 && (currentHeadLengthOnContinue == 0 || noteIndex < noteIndexOnContinue);
            Transform p = GetPooledPlatform(isRapidPlatform);
            p.SetParent(transform, true);
            var lengthToCalculatePos = newDistance + currentHeadLength + currentTailLength;
            if (!isRapidPlatform) {
                var tempSize = p.GetChild(0).localScale;
                tempSize.z = lengthToCalculatePos;
                p.GetChild(0).localScale = tempSize;
            }
            p.position = Vector3.forward * (endOfLastPlatform + distance + currentTailLength - lengthToCalculatePos / 2);
            spawnCount++;
            p.name = spawnCount.ToString();
            // A fresh mapping entry replaces any left over from a reused key, with channel and
            // direction filled in by the caller.
            platformNoteMapping[spawnCount] = new PlatformData(noteIndex);
            endOfLastPlatform = endOfLastPlatform + distance;
            // The continue head is sized for this note and placed directly in front of the cube,
            // overlapping by 0.01.
            if (!isRapidPlatform//don't spawn head expansion
                && currentHeadLengthOnContinue > 0 && noteIndex >= noteIndexOnContinue) {//pass checkPoint calculating
                reCalculateCurrentHeadLengthOnContinue(noteIndex);
                Transform child = p.GetChild(1);//child 1 = head expansion platform
                child.gameObject.SetActive(true);
                Vector3 tempScale = child.localScale;
                tempScale.z = currentHeadLengthOnContinue;
                child.localScale = tempScale;
                tempScale = p.GetChild(0).position;
                tempScale.z = p.position.z - lengthToCalculatePos / 2 - currentHeadLengthOnContinue / 2 + 0.01f;
                child.position = tempScale;
            } else if (!isRapidPlatform) {
                p.GetChild(1).gameObject.SetActive(false);
            }
            // A pooled platform can still hold the previous finish marker, so it is hidden and
            // unlinked.
            if (p.GetComponent<AnimationCube>().completionPoint != null) {
                p.GetComponent<AnimationCube>().completionPoint.gameObject.SetActive(false);
                p.GetComponent<AnimationCube>().completionPoint = null;
            }

            return p;
        }
         
        /// <summary>
        /// Shrinks head and tail by note count or by note time, whichever the flags choose, and
        /// floors each at minExpansionLength. Example: head 0.6 losing 0.01 per note gives 0.4 at
        /// note 20. An index past the chart leaves the previous values unchanged.
        /// </summary>
        void calculateExpansionLength(int noteIndex) {
            if (noteIndex >= mainTrack.notes.Count) {
                return;
            }
            //head
            float headDecrement;
            if (headExpansionDecreaseByPlatform) {
                headDecrement = decrementPerPlatformHead * noteIndex;
            } else {
                var time = mainTrack.notes[noteIndex].time;
                headDecrement = time * decrementPerSecondHead;
            }
            if (headLength - headDecrement >= minExpansionLength) {
                currentHeadLength = headLength - headDecrement;
            } else {
                currentHeadLength = minExpansionLength;
            }
            //tail
            float tailDecrement;
            if (tailExpansionDecreaseByPlatform) {
                tailDecrement = decrementPerPlatformTail * noteIndex;
            } else {
                var time = mainTrack.notes[noteIndex].time;
                tailDecrement = time * decrementPerSecondTail;
            }
            if (tailLength - tailDecrement >= minExpansionLength) {
                currentTailLength = tailLength - tailDecrement;
            } else {
                currentTailLength = minExpansionLength;
            }
        }

        /// <summary>
        /// Example: a head of 1 losing 0.05 per note gives 1 - (45 - 40) * 0.05 = 0.75 at note 45,
        /// never below 0.
        /// </summary>
        void reCalculateCurrentHeadLengthOnContinue(int noteIndex) {
            var reCalculate = headLengthOnContinue - ((noteIndex - noteIndexOnContinue) * decrementPerPlatformOnContinue);
            currentHeadLengthOnContinue = Mathf.Max(0, reCalculate);
        }

        Transform GetPooledPlatform(bool isRapidPlatform) {
            if (isRapidPlatform) {
                return getAvailablePlatform(listRapidPlatform, prefabRapidPlatform);
            } else {
                return getAvailablePlatform(listPlatform, platformPrefab);
            }
        }

        /// <summary>
        /// Reuses the first inactive object and kills its tweens so an earlier move cannot drag it.
        /// Moving it to the last sibling keeps spawn order in the hierarchy.
        /// </summary>
        Transform getAvailablePlatform(List<GameObject> list, GameObject prefab) {
            var platform = list.Find(item => {
                return item != null && item.activeSelf == false;
            });
            if (platform == null) {
                platform = Instantiate(prefab, transform);
                list.Add(platform);
            } else {
                DOTween.Kill(platform.transform);
            }
            platform.SetActive(true);
            platform.transform.SetAsLastSibling();
            return platform.transform;
        }

        /// <summary>
        /// Twist rotates the platform by 45° per channel around its pivot, flat shifts it by 2.5
        /// units per channel with no rotation, and the inverse twist raises the pivot and flips
        /// both the cube and the rotation.
        /// </summary>
        void setPlatformPositionByTwistMode(Transform platform, PlatformData platformData) {
            if (twistMode == TwistMode.Twist) {
                platform.transform.GetChild(0).localPosition = Vector3.up * platformCubePosY;
                platform.eulerAngles = Vector3.forward * (platformData.distanceChannel * 45);
            } else if (twistMode == TwistMode.Flat) {
                platform.transform.GetChild(0).localPosition = Vector3.up * platformCubePosY;
                var newPos = platform.transform.localPosition;
                newPos.x = (platformData.distanceChannel * platformSpaceFlatMode);
                platform.transform.localPosition = newPos;
                platform.eulerAngles = Vector3.zero;
            } else if (twistMode == TwistMode.TwistInverse) {
                var newPos = platform.localPosition;
                newPos.y = platformCubePosY * 2;
                platform.localPosition = newPos;
                platform.transform.GetChild(0).localPosition = Vector3.up * -platformCubePosY;
                platform.eulerAngles = Vector3.forward * (platformData.distanceChannel * -45);
            }
        }

        /// <summary>
        /// Spawns platforms as needed. Result 1 waits 0.2 s, 0 continues at once (lead-in
        /// platforms), and -1 ends the loop at the chart's end without endless mode. It then pauses
        /// while the lane is far enough ahead or enough platforms are active.
        /// </summary>
        IEnumerator CoroutSpawnCube() {
            while (true) {
                var timeWait = new WaitForSeconds(GameManager.INCREASED_SPEED_STEP);
                var spawnResult = 0;
                Transform t = null;
                if (GameManager.gameMode == GameManager.MODE_NOMAL || GameManager.gameMode == GameManager.MODE_CHALLENGE) {
                    spawnResult = CoroutSpawnCubeNomalMode(out t);
                } else {
                    spawnResult = CoroutSpawnCubeEndlessMode(out t);
                }

                if (spawnResult == 1) {
                    yield return timeWait;
                } else if (spawnResult == -1) {
                    break;
                }

                // Checkpoint notes never get a diamond.
                if (!isCheckPoint(renderedNoteIndex)) {
                    if (needAddItemDiamond(spawnCount)) {
                        itemManager.addNewItemDiamond(t.gameObject);
                    }
                }

                // The ball fades in the first time the lane is filled or the last note has a
                // platform.
                if (!playerVisibled) {
                    if (endOfLastPlatform > player.transform.position.z + GameManagerSetting.platformsSize
                        || listPlatform.FindAll(o => o.activeInHierarchy == true).Count > GameManagerSetting.platformsNumber
                        || renderedNoteIndex == mainTrack.notes.Count - 1) {
                        playerVisibled = true;
                        fadeInPlayer();
                    }
                }
                while (endOfLastPlatform > player.transform.position.z + GameManagerSetting.platformsSize
                    || listPlatform.FindAll(o => o.activeInHierarchy == true).Count > GameManagerSetting.platformsNumber) {
                    yield return timeWait;
                }
            }
        }

        /// <summary>
        /// Normal-mode spawn: lead-in platforms for keys 2 and 3 at note 0, an extra start platform
        /// when the first note is after 0, then one platform per note.
        /// </summary>
        int CoroutSpawnCubeNomalMode(out Transform t) {
            if (spawnCount < 3) {
                // After an endless lap the lead-in gaps are 3 units instead of 2.
                var leadInDistance = endlessLap > 0 ? 3 : 2;
                t = SpawnPlatform(leadInDistance, 0);
                platformNoteMapping[spawnCount].distanceChannel = positionCube;
                setPlatformPositionByTwistMode(t, platformNoteMapping[spawnCount]);
                if (spawnCount == 3 && mainTrack.notes[0].time == 0) {
                    StartCoroutine(playFirstBackgroundNotes(endOfLastPlatform));
                    createComboHolder(t);
                    StartCoroutine(checkToShowTutorial());
                } else {
                    var perfectPoint = t.GetComponent<AnimationCube>().perfectPoint;
                    if (perfectPoint != null) Destroy(perfectPoint.gameObject);
                }
            } else if (spawnCount == 3 && mainTrack.notes[0].time > 0) {//xu ly rieng de dam bao vi tri cubeStart, dau tien = 0-0
                Log("first note start time > 0: " + mainTrack.notes[0].time);
                var distanceAtTimeZero = endOfLastPlatform;
                t = SpawnPlatform(timeToDistance(mainTrack.notes[0].time), 0);
                platformNoteMapping[spawnCount].distanceChannel = positionCube;
                setPlatformPositionByTwistMode(t, platformNoteMapping[spawnCount]);
                Log("distanceAtTimeZero = " + distanceAtTimeZero);
                StartCoroutine(playFirstBackgroundNotes(distanceAtTimeZero));
                createComboHolder(t);
                StartCoroutine(checkToShowTutorial());
            } else {
                renderedNoteIndex++;
                var noteIndex = renderedNoteIndex;
                // Inside a short-gap run the channel keeps stepping the same way. Outside one, a
                // stored step is applied once, then either reversed or cleared, before random
                // steps resume.
                if (EMPlatformIndexes.IndexOf(noteIndex) >= 0) {
                    if (nextDirection == 0) {
                        var randomDir = getRandomDirection();
                        positionCube += randomDir;
                        nextDirection = randomDir;
                    } else {
                        positionCube += nextDirection;
                        clearNextDirection = false;
                    }
                } else {
                    if (nextDirection != 0) {
                        positionCube += nextDirection;
                        if (clearNextDirection) {
                            nextDirection = 0;
                            clearNextDirection = true;
                        } else {
                            nextDirection = -nextDirection;
                            clearNextDirection = true;
                        }
                    } else {
                        var randomDir = getRandomDirection();
                        positionCube += randomDir;
                        nextDirection = 0;
                    }
                }
                var currentNote = mainTrack.notes[noteIndex];
                float distanceToNextPlatform;
                var isLastPlatform = noteIndex + 1 >= mainTrack.notes.Count;
                if (isLastPlatform) {
                    // The last platform's gap covers the rest of the song, at least 1 s, plus 10
                    // units.
                    var fakeTime = Mathf.Max(1f, song.duration - mainTrack.notes[mainTrack.notes.Count - 1].time);
                    distanceToNextPlatform = timeToDistance(fakeTime) + 10;
                } else {
                    var nextTime = mainTrack.notes[noteIndex + 1].time - currentNote.time;
                    distanceToNextPlatform = timeToDistance(nextTime);
                }
                t = SpawnPlatform(distanceToNextPlatform, noteIndex + 1);

                //fix stuck ball bug 
                var previousPlatform = transform.Find((spawnCount - 2) + "");
                // When two platforms in the same channel would overlap, the last step is reversed.
                // Example: last channel 1 with new channel 2 gives 2 - 2 = 0.
                if (previousPlatform != null && positionCube == platformNoteMapping[spawnCount - 2].distanceChannel) {//chi check khi nguoc huong
                    if ((previousPlatform.position.z + previousPlatform.GetChild(0).localScale.z / 2 + 0.8f)//0.8f ~ old head length
                        > (t.position.z - t.GetChild(0).localScale.z / 2)) {
                        positionCube += -2 * (positionCube - lastDistanceChannel);
                    }
                }
                //end fix

                var data = platformNoteMapping[spawnCount];
                data.distanceChannel = positionCube;
                data.direction = positionCube - lastDistanceChannel;
                lastDistanceChannel = positionCube;
                setPlatformPositionByTwistMode(t, data);
                if (isLastPlatform) {
                    var comboHolder = t.Find("ComboHolder");
                    if (comboHolder != null) Destroy(comboHolder.gameObject);
                    createCompletionPoint(t);
                } else {
                    createComboHolder(t);
                }

                if (itemManager != null) {
                    if (endlessLap == 0//if not endless
                        && isCheckPoint(noteIndex)) {
                        var shortPlatformOffSet = 0f;
                        // On platforms longer than 4 the checkpoint item moves to 2 units from the
                        // near end.
                        if (t.GetChild(0).localScale.z > 4f) {
                            shortPlatformOffSet = -t.GetChild(0).localScale.z / 2 + 2f;
                        }
                        itemManager.addNewItemCheckPoint(t.gameObject, noteIndex, shortPlatformOffSet);
                    }
                }
                t.GetComponent<AnimationCube>().DoPosition();
                // At the chart's end without endless mode the spawner stops. With endless mode,
                // the indexes and keys restart, diamonds reset, and the lap count and speed
                // multiplier rise.
                if (renderedNoteIndex >= mainTrack.notes.Count - 1) {
                    Log("No more platforms to render");
                    if (!enableEndlessMode) {
                        return -1;
                    }
                    renderedNoteIndex = -1;
                    spawnCount = 0;

                    lastIndexHasDiamond = 0;
                    endlessLap++;
                    currentSpeedPercent = 1f + endlessLap * INCREASED_SPEED_STEP;
                }
                return 1;
            }
            t.GetComponent<AnimationCube>().DoPosition();
            return 0;
        }

        /// <summary>
        /// Parents the single finish marker 2 units before the platform's far end. In endless mode
        /// it shows the lap title, capped at the last entry, and the speed increase, which is 20 %
        /// at lap 0 and 40 % at lap 1.
        /// </summary>
        void createCompletionPoint(Transform platform) {
            completionPoint.SetActive(false);
            completionPoint.transform.SetParent(platform);
            platform.GetComponent<AnimationCube>().completionPoint = completionPoint;
            Transform cube0 = platform.GetChild(0);
            completionPoint.transform.localPosition = new Vector3(0, cube0.localPosition.y, cube0.localScale.z / 2 - 2);
            completionPoint.transform.rotation = new Quaternion(0, 0, 0, 0);
            if (enableEndlessMode) {
                var increasePercent = (endlessLap + 1) * INCREASED_SPEED_STEP * 100;
                completionPoint.GetComponent<EndlessCheckPoint>().setLevel(endlessLap);
                var speedText = "Speed +" + increasePercent + "%";
                var endlessModeTitleIndex = Mathf.Min(endlessLap, endlessTitles.Count - 1);
                completionPoint.GetComponent<EndlessCheckPoint>().setText(endlessTitles[endlessModeTitleIndex], speedText);
                completionPoint.GetComponent<EndlessCheckPoint>().flag.SetActive(false);
            } else {
                completionPoint.GetComponent<EndlessCheckPoint>().setText("FINISH", string.Empty);
                completionPoint.GetComponent<EndlessCheckPoint>().flag.SetActive(true);
            }
        }

        /// <summary>
        /// Runs only for the one song id in the check, and only until the tutorial has been
        /// launched. Three prompts appear as the ball comes within 3.5 s of travel of the first
        /// three combo targets; a target at 30 at speed 5 triggers at 12.5, and a negative first
        /// trigger skips it.
        /// </summary>
        IEnumerator checkToShowTutorial() {
            if (TutorialController.launchedTutorial() || !"Emotional EDM".Equals(songData.songId)) {
                yield break;
            } else {
                var comboPositionTutorial = new float[] { comboPositionMapping[0] - gameSpeed * 3.5f, 0, 0 };
                if (comboPositionTutorial[0] < 0) {
                    yield break;
                } else {
                    var index = 0;
                    tutorialObjects = new GameObject[3];
                    while (true) {
                        if (player.transform.position.z >= comboPositionTutorial[index]) {
                            Log("show tutorial " + index);
                            var tut = Instantiate(Resources.Load("Tutorial") as GameObject, canvasManager.transform, false);
                            tut.SetActive(true);
                            tut.GetComponent<TutorialController>().initialize();
                            if (index == 0) {
                                tut.GetComponent<TutorialController>().fadeIn();
                                RubyAnalytics.logFirebaseEvent(new FirebaseEventBuilder("tutorial_start"));
                            }
                            tutorialObjects[index] = tut;
                            index++;
                            if (index == comboPositionTutorial.Length) {
                                tut.GetComponent<TutorialController>().showCheeringText();
                                yield break;
                            }
                            comboPositionTutorial[index] = comboPositionMapping[index] - gameSpeed * 3.5f;
                        }
                        yield return null;
                    }                    
                }
            }
        }

        /// <summary>
        /// Returns 1 or -1 with equal chance.
        /// </summary>
        int getRandomDirection() {
            return Random.Range(0, 2) != 0 ? 1 : -1;
        }

        /// <summary>
        /// In normal mode renderedNoteIndex + 1 is the note just passed to SpawnPlatform.
        /// </summary>
        void createComboHolder(Transform t) {
            int noteIndex = renderedNoteIndex + 1;
            createComboHolder(t, noteIndex);
        }

        /// <summary>
        /// Stores the perfect-jump target as half a jump before endOfLastPlatform, so it must run
        /// right after this platform's SpawnPlatform. The marker is made once per platform, then
        /// reset, placed on top of the cube and left hidden.
        /// </summary>
        void createComboHolder(Transform t, int noteIndex) {
            if (comboPositionMapping.ContainsKey(noteIndex)) {
                comboPositionMapping[noteIndex] = endOfLastPlatform - distanceOverAnimation / 2;
            } else {
                comboPositionMapping.Add(noteIndex, endOfLastPlatform - distanceOverAnimation / 2);
            }
            var comboObj = t.Find("ComboHolder");
            if (comboObj == null) {
                comboObj = Instantiate(comboHolderPrefab, t, false).transform;
                comboObj.name = "ComboHolder";
                t.GetComponent<AnimationCube>().perfectPoint = comboObj;
            }
            comboObj.GetComponent<PerfectPoint>().setInitState();
            Vector3 newPosition = new Vector3(0, t.GetChild(0).localPosition.y + platformHeight / 2 + 0.01f, t.GetChild(0).localScale.z / 2 - distanceOverAnimation / 2 - currentTailLength);
            comboObj.localPosition = newPosition;
            comboObj.gameObject.SetActive(false);
        }

        /// <summary>
        /// Range(0f, 99f) at or below 2.5 gives roughly a 2.5 % chance once the spacing allows.
        /// </summary>
        bool needAddItemDiamond(int spawnCount) {
            if (spawnCount >= lastIndexHasDiamond + MIN_DISTANCE_HAS_DIAMOND) {
                var random = UnityEngine.Random.Range(0f, 99f);
                if (random <= RATIO_DIAMOND) {
                    lastIndexHasDiamond = spawnCount;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Endless spawn: three lead-in platforms at the fixed gap, then one per note of
        /// endLessGenTrack. Ten notes before its end the next song starts parsing. At its last note
        /// the parse is joined, the new track is taken over, and the extra gap shrinks.
        /// </summary>
        int CoroutSpawnCubeEndlessMode(out Transform t) {
            if (spawnCount < 4) {
                positionCube = 0;
                t = SpawnPlatform(platformDistanceEndlesMode, 0);
                setPlatformPositionByTwistMode(t, platformNoteMapping[spawnCount]);
            } else {
                renderedNoteIndex++;
                var noteIndex = renderedNoteIndex;
                if (noteIndex == endLessGenTrack.notes.Count - 10) { //gen the song early
                     genNewEndlessSong();
                }

                float nextTime;
                if (noteIndex + 1 >= endLessGenTrack.notes.Count) //bat dau gen song ket thuc
                {
                    nextTime = 0.5f;
                    renderedNoteIndex = -1;
                    // Joining here makes the 10-note head start only a wait when parsing is slower
                    // than playing those notes.
                    endlessSongParser.Join();
                    endLessGenTrack = nextTrack;
                    endLessModeDistanceExtend -= endLessModeDistanceExtendChange;
                    endLessModeDistanceExtend = System.Math.Max(0, endLessModeDistanceExtend);//minium = 0;
                } else {
                    nextTime = endLessGenTrack.notes[noteIndex + 1].time - endLessGenTrack.notes[noteIndex].time;
                }
                var distance = getDistanceEndllessMode(nextTime);
                if (Random.Range(0, 2) == 0) {
                    positionCube--;
                } else {
                    positionCube++;
                }
                t = SpawnPlatform(distance, noteIndex);
                //fix stuck ball bug 
                var previousPlatform = transform.Find((spawnCount - 2) + "");
                if (previousPlatform != null && positionCube == platformNoteMapping[spawnCount - 2].distanceChannel) {//chi check khi nguoc huong
                    if ((previousPlatform.position.z + previousPlatform.GetChild(0).localScale.z / 2 + 0.2f)//0.2f ~ old head length
                        > (t.position.z - t.GetChild(0).localScale.z / 2)) {
                        positionCube += -2 * (positionCube - lastDistanceChannel);
                    }
                }
                //end fix
                var data = platformNoteMapping[spawnCount];
                data.distanceChannel = positionCube;
                data.direction = positionCube - lastDistanceChannel;
                lastDistanceChannel = positionCube;
                setPlatformPositionByTwistMode(t, data);
                createComboHolder(t);
                t.GetComponent<AnimationCube>().DoPosition();
                return 1;
            }
            t.GetComponent<AnimationCube>().DoPosition();
            return 0;
        }

        /// <summary>
        /// Starts the music when the ball is within latency times speed of distanceToStart: 0.4 s
        /// at speed 5 gives 2 units early. With autoplay the loop keeps running until the autoplay
        /// has also started.
        /// </summary>
        IEnumerator playFirstBackgroundNotes(float distanceToStart) {
            Log("playFirstBgNotes: distance = " + distanceToStart);
            var autoPlayStarted = false;
            var musicPlayed = false;
            while (true) {
                if (GameSystem.instance.isAutoplay && !autoPlayStarted) {
                    var currentPos = player.transform.position;
                    if (currentPos.z >= distanceToStart - 0.5f) {
                        autoPlayStarted = true;
                        StartCoroutine(startAutoplay());
                        if (musicPlayed) break;
                    }
                }

                if (player.transform.position.z > distanceToStart - musicLatency * gameSpeed) {
                    Log("playMp3 song: offsetTime = " + GameManager.songData.offsetTime);
                    playBackgroundNote(0, mainTrack.notes[0].time);
                    SoundManager.instance.seekTo(0);
                    SoundManager.instance.setMusicSpeed(currentSpeedPercent);
                    SoundManager.instance.resetVelocity();

                    if (songData.isEncrypted)
                    {
                        SoundManager.instance.playMp3();
                    }
                    musicPlayed = true;
                    if (GameSystem.instance.isAutoplay && !autoPlayStarted) {
                        yield return null;
                        continue;
                    }
                    else
                        break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Simulates a tap whenever elapsed time passes the next note's time, until every note has
        /// been played.
        /// </summary>
        IEnumerator startAutoplay() {
            var startTime = Time.time;
            player.freePlay = true;
            var noteIndex = 0;
            while (true) {
                if (Time.time - startTime >= mainTrack.notes[noteIndex].time) {
                    noteIndex++;
                    player.MoveLeft();
                }
                if (noteIndex >= mainTrack.notes.Count)
                    break;
                yield return null;
            }
        }

        void fadeInPlayer() {
            player.fadeIn();
            canvasManager.startFadeInMenu();
        }

        /// <summary>
        /// Only normal mode has checkpoints. A note counts only if it has not been collected yet:
        /// with checkpoints at notes 40, 80 and 120 and one already collected, 40 is skipped and 80
        /// counts.
        /// </summary>
        bool isCheckPoint(int noteIndex) {
            if (gameMode != GameManager.MODE_NOMAL) {
                return false;
            }
            var checkPointIndex = mainTrack.checkPoints.IndexOf(noteIndex);
            return checkPointIndex >= 0 && checkPointIndex > (checkpoint - 1);
        }

        /// <summary>
        /// Uses the default speed, not gameSpeed: 0.4 s always gives 2 units.
        /// </summary>
        float timeToDistance(float time) {
            return time * GameManager.DEFAULT_GAME_SPEED;
        }

        /// <summary>
        /// Example: a 0.3 s gap gives 1.5 + 1 = 2.5 units on the first song, and 1.5 once the extra
        /// has shrunk to 0.
        /// </summary>
        float getDistanceEndllessMode(float time) {
            // `endLessModeDistanceExtend` is added to every endless gap.
            return time * DEFAULT_GAME_SPEED + endLessModeDistanceExtend;
        }

        /// <summary>
        /// Revives into endless play after the song has been finished. It restores the cached
        /// score, keeps the progress stars, rebuilds the lane from scratch, and runs at lap 1 speed
        /// (1.2 times).
        /// </summary>
        public void continueEndlessMode() {
            GameSystem.currentScene = "Ingame";
            endlessModeContinueCount++;
            lastIndexHasDiamond = 0;
            player.freePlay = true;
            canvasManager.hideScore();
            canvasManager.setCachedEndlessScore();
            fadeInPlayer();
            initGame(false);
            renderedNoteIndex = -1;
            spawnCount = 0;
            endlessLap = 1;
            currentSpeedPercent = 1f + endlessLap * INCREASED_SPEED_STEP;
            updateGameSpeed();
            player.isStarted = false;
            foreach (var plat in listPlatform) {
                Destroy(plat);
            }
            foreach (var plat in listRapidPlatform) {
                Destroy(plat);
            }
            StopAllCoroutines();
            listPlatform.Clear();
            listRapidPlatform.Clear();
            platformNoteMapping.Clear();
            player.transformParent.position = player.parentOriginalPos;
            player.transformParent.eulerAngles = new Vector3(0, 0, 0);
            player.setStartPosition();
            positionCube = 0;
            lastDistanceChannel = 0;
            firstPlatform.gameObject.SetActive(true);
            endOfLastPlatform = firstPlatform.position.z + firstPlatform.GetChild(0).localScale.z / 2;
            startRenderPlatforms();
            canvasManager.gettingReady();
            DiamondUIDirector.updateAllObjects();
        }

        /// <summary>
        /// Time of the coming note in the chart, not the audio playback position.
        /// </summary>
        public float getElapsedTimeOfTheSongInSeconds() {
            return mainTrack.notes[comingNoteIndex].time;
        }
    }
}
