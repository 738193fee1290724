using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Evvezo.Utils;
using CloudOnce;
using QuaroNor.UI;
using DG.Tweening;

namespace QuaroNor.TwistTheBall {

	public class Summary : MonoBehaviour, BackPressListener {

		enum UIState {
			STATE1, STATE2, START
		}

		public Transform root;

		public Text songTitle;
		public 	Text					encourageText;
		public	Transform               starGroup;
		public	Text					score;
		public	Text					textCompletion;
		public	Text					continueGuide;

		public GameObject encourageTextRef;
		
		//GAME OVER CONTENT
		public	GameObject				suggestionText;
		public Image completionProgress;
		public Image continueProgress;
		public	Transform				btnRestart;

		public	Transform				buttonHome;
		public	Transform				btnLeaderboard;

		public	Text					labelContinue;
		public	GameObject              bannerNewScore;
	    public  GameObject              bannerNewStar;
		public	GameObject				nomalModeUi;
		public	Transform               transformTotalStars;
		public	Transform               transformTotalDiamonds;
		public	Transform               transformDiamondReward;
		public	GameObject              prefabIconDiamond;
		public	GameObject              prefabIconRestart;
		public	GameObject              prefabIconStar;

		public	GameObject				uiState1;
		public	GameObject				uiState2;

		public	GameObject 				btnContinueAds;
		public	GameObject 				btnContinueDiamond;
		public	GameObject 				btnNoThanks;

		public	GameObject				circleProgressBar; 
		public	GameObject				bottomBackgrounds; 
		public	GameObject				bottomLineRef;
		public	GameObject				bottomLine;

		public	GameObject 				scoreGroup;
		public	GameObject 				avatarGroup;
		public	GameObject 				diamondGroup;
		public	Text					continuePriceText;
		public	UserInfoGroupDirector	userInfo;

		UIState currentState = UIState.START;

		bool canShowRewardVideo;
		bool stopContinueAnim;
		public int TIME_FREE_CONTINUE = 2;

		int currentRewardDiamond;
		bool isNewScore, isNewStar;
		int collectedStars;
		SongData songData;

		bool didEnterScene;

		bool hitContinueButton;

	    float avatarGroupPosXOut;
	    float diamondGroupPosXOut;

		bool canContinue = true; // default is true

		public Transform btnPosition;

	    string encourageTextNewRecord;
		string encourageTextNewCheckPoint;
		string encourageTextComplete;
		string encourageTextMoreStar;

	    public GameObject btnDoubleBonus;
	    int bonusDiamonds;

	    bool showFirstStatePending = false;

	    public Text textRankLeaderboard;
	    public List<GameObject> continueButtons;
	    public List<GameObject> resultButtons;

	    public Transform bottom_line_ref_ads;
	    public Transform btnPositionWithBanner;

	    bool locked;

		float orginalBgSize;
		float orginalBgSizeWithBanner;
		float bgSize;
		public Image btnBg;

		bool videoAdsAvailable;

		GameManager gameManager;
		CanvasManager canvasManager;
		Player player;

		public AudioClip newRecordAudio;
		public AudioClip audioOnGainStar;
		public AudioClip gemsAudio;
		public AudioClip newStarAudio;
		public AudioClip scoreCountingAudio;


	    bool destroyBannerOnDisable = false;
		bool bannerVisible = false;
		bool bgExpanded = false;
		static string lastPlayedSong;
		int retryCount = 0;
		int reviveCount = 0;

	    [Serializable]
        public class EndlessModeUi
        {
            public GameObject gameObject;
            public GameObject score;
            public GameObject bestScore;
            public GameObject newRecord;
        }


	    Action callbackAnimDiamondFlying;

	    bool isContinueForFree;
	    private Vector2 initialDiamondRewardSize;

	    private void Awake ()
		{
			GameSystem.currentScene = "Summary";

			Diamond.init ();

			encourageTextNewRecord = Lean.Localization.LeanLocalization.GetTranslationText("encourageTextNewRecord");
            encourageTextNewCheckPoint = Lean.Localization.LeanLocalization.GetTranslationText("encourageTextNewCheckPoint");
			encourageTextComplete = Lean.Localization.LeanLocalization.GetTranslationText("encourageTextComplete");
			encourageTextMoreStar = Lean.Localization.LeanLocalization.GetTranslationText("encourageTextMoreStar");

		    isContinueForFree = PlayerPrefs.GetInt("unlimit_continue_for_free", 0) == 1;


		    encourageTextNewRecord = "需要{0}分才能得到新纪录";
		    encourageTextNewCheckPoint = "需要{0}%才能到可继续点";
		    encourageTextComplete = "仅差{0}%就能完成这首歌";

		    if (isContinueForFree)
		    {
                Diamond.diamondNeedToContinue = 0;
		    }

			continuePriceText.text = "-" + Diamond.diamondNeedToContinue;
		}

		void Log (object message)
		{
			Utils.Log ("Result Scene", message);
		}

		void updateButtonBackgroundHeight (GameObject target)
		{
        }

		void Start ()
		{
			videoAdsAvailable = true;
			Log ("videoAdsAvailable:" + videoAdsAvailable);
			gameManager = UnityEngine.Object.FindObjectOfType<GameManager> ();
			canvasManager = UnityEngine.Object.FindObjectOfType<CanvasManager> ();
			player = UnityEngine.Object.FindObjectOfType<Player> ();
			songData = GameManager.songData;
			
			score.gameObject.SetActive(false);
			songTitle.text = GameManager.songData.title;
			songTitle.gameObject.SetActive(false);
			bottomBackgrounds.GetComponent<CanvasGroup>().alpha = 0;
			locked = false;

			var pos_y_bottomLine_ref = bottomLineRef.transform.localPosition.y;
			var height_bottomLine_ref = bottomLineRef.GetComponent<RectTransform>().rect.yMax;
			var maxY = pos_y_bottomLine_ref + height_bottomLine_ref;

			var pos_y_bottomLine_ref_ads = bottom_line_ref_ads.localPosition.y;
			var height_bottomLine_ref_ads = bottom_line_ref_ads.GetComponent<RectTransform>().rect.yMax;
			var maxY_ads = pos_y_bottomLine_ref_ads + height_bottomLine_ref_ads;

			var pos_y_bottomLine = bottomLine.transform.localPosition.y;
			var height_bottomLine = bottomLine.GetComponent<RectTransform>().rect.yMin;
			var minY = pos_y_bottomLine + height_bottomLine;

			bottomLineRef.SetActive(false);
			orginalBgSize = maxY - minY;

			userInfo.setUser(User.main);

			orginalBgSizeWithBanner = maxY_ads - minY;
			bgSize = orginalBgSize;

			if(gameManager.getCheckpoint() == 3 && gameManager.endlessLap == 0)
			{
				encourageText.gameObject.SetActive(false);
			}

			if(needShowFirstState())
			{
				Debug.Log("====> UIGameManager.setupFirstState这里也修改了准备第二页面");

				setupSecondSate();
			}
			else
			{
				Debug.Log("====> UIGameManager.setupSecondSate");
				setupSecondSate();
			}

			setupAppearanceValues();
			startAppearanceEffect(null);

			if(gameManager.getCheckpoint () < 3)
			{
				if (!songData.songId.Equals (lastPlayedSong))
				{
					retryCount = 0;
					reviveCount = 0;
				}

				lastPlayedSong = songData.songId;
			}
		}

		void onBannerLoadFailed(IronSourceError obj)
		{
			Log ("onBannerFailed");
		}

		void onBannerLoaded()
		{
			Log ("onBannerLoaded");

			onShowBanner();

		}

		void onShowBanner()
		{
			Debug.Log("====> Summary.onShowBanner");
		}

		void updateLayoutFirstStateForBanner()
		{
		}

		void updateLayoutSecondStateForBanner()
		{
		}
		
		private void setupAppearanceValues()
		{
			avatarGroupPosXOut = -Device.expandedWidth;
			diamondGroupPosXOut = +0.5f * Device.expandedWidth;

			setDisappeared();
		}

		private void setDisappeared()
		{
			diamondGroup.transform.GetChild(0).localPosition = Vector3.right * diamondGroupPosXOut;
			diamondGroup.SetActive(false);
			avatarGroup.transform.GetChild(0).localPosition = Vector3.right * avatarGroupPosXOut;
			avatarGroup.SetActive(false);
		}

		void startAppearanceEffect (TweenCallback onComplete)
		{
			didEnterScene = true;

			expandBottomBackgrounds();

			moveInAvatarNDiamondGroup(null);
		}


		void moveInAvatarNDiamondGroup (TweenCallback onComplete)
		{
			avatarGroup.SetActive(true);
			diamondGroup.SetActive(true);

			avatarGroup.transform.GetChild(0).DOLocalMoveX (0, 0.3f);
			diamondGroup.transform.GetChild(0).DOLocalMoveX (0, 0.3f).OnComplete (onComplete);
		}

		void moveOutAvatarNDiamondGroup (TweenCallback onComplete)
		{
			Debug.Log("====> Summary.moveOutAvatarNDiamondGroup");
			avatarGroup.transform.GetChild(0).DOLocalMoveX (avatarGroupPosXOut, 0.3f);
			diamondGroup.transform.GetChild(0).DOLocalMoveX (diamondGroupPosXOut, 0.3f).OnComplete (() => {
				avatarGroup.SetActive (false);
				diamondGroup.SetActive (false);
				if(onComplete != null)
				{
					onComplete();
				}
			});
		}

		bool needShowFirstState()
		{
			Debug.Log("====> Summary.needShowFirstState");
			showFirstStatePending = false;

			if(isContinueForFree)
			{
				showFirstStatePending = true;
				return true;
			}

			if(GameManager.getGameMode () == GameManager.MODE_CHALLENGE)
			{
				showFirstStatePending = true;
				return true;
			}

			if(gameManager.endlessLap > 0 && gameManager.getCheckpoint () == 3 && gameManager.endlessModeContinueCount == 0)
			{
				showFirstStatePending = true;
				return true;
			}

			if(GameManager.getGameMode () == -1) // there is no remix mode
			{
				return false;
			}


			if(gameManager.timeContinue >= RemoteConfig.getInstance().getMaxReviveTimes())
			{
				return false;
			}

			if(RemoteConfig.getInstance().getConfigReviveAnywhere())
			{
				if(gameManager.getElapsedTimeOfTheSongInSeconds() >= RemoteConfig.getInstance().getConfigReviveCondition())
				{
					showFirstStatePending = true;
					return true;
				}

				return false;
			}
			else
			{
				if (gameManager.getCheckpoint () == 0)
				{
					return false;
				}
				else if(gameManager.getCheckpoint () == 3)
				{
					return false;
				}
				else
				{
					showFirstStatePending = true;
					return true;
				}
			}
		}

		void setupFirstState()
		{
			uiState1.SetActive(true);
			uiState2.SetActive(false);

			currentState = UIState.STATE1;

			bool isChallengeMode = GameManager.getGameMode() == GameManager.MODE_CHALLENGE;
			string configReviveType = RemoteConfig.getInstance().getConfigReviveType();

			bool showVideoAds;
			bool showEndLessMode;
			bool showPaymentSkipAds;

			if (isChallengeMode)
			{
				int counter = PlayerPrefs.GetInt("revive_sequence_challenge", 0);
				showVideoAds = configReviveType.Equals("optimize_ads") || configReviveType.Equals("sequence") && counter == 0;
				if (configReviveType.Equals("sequence")) 
				{
					PlayerPrefs.SetInt("revive_sequence_challenge", counter == 0 ? 1 : 0);
					PlayerPrefs.Save();
				}
			}
			else
			{
				int counter = PlayerPrefs.GetInt("revive_sequence_normal", 0);
				showVideoAds = configReviveType.Equals("optimize_ads") || configReviveType.Equals("sequence") && counter == 0;
				if (configReviveType.Equals("sequence")) 
				{
					PlayerPrefs.SetInt("revive_sequence_normal", counter == 0 ? 1 : 0);
					PlayerPrefs.Save();
				}
			}

			showEndLessMode = gameManager.endlessLap > 0 && gameManager.getCheckpoint() == 3;
			showPaymentSkipAds = (videoAdsAvailable && showVideoAds && !isContinueForFree) || showEndLessMode;

			btnContinueAds.SetActive(showPaymentSkipAds);
			if (!showPaymentSkipAds)
			{
				hideButtonAds();
			}
			else if (showEndLessMode || videoAdsAvailable&&showVideoAds)
			{
				hideButtonDiamond();
			}

		    if (isContinueForFree)
		    {
		        var trform_label_continue = btnContinueDiamond.transform.Find("LabelGroup");
		        var trform_icon_continue = btnContinueDiamond.transform.Find("IconGroup");

		        if (trform_label_continue != null && trform_icon_continue != null)
		        {
			        trform_icon_continue.gameObject.SetActive(false);
		            trform_label_continue.localPosition = Vector3.zero;
		        }

		        suggestionText.SetActive(false);
			}

			continueButtons.Remove(btnNoThanks);
			foreach (GameObject button in continueButtons)
			{
				button.SetActive(false);
			}
			btnNoThanks.SetActive(false);
			circleProgressBar.SetActive(false);
			btnContinueDiamond.transform.GetChild(1).GetComponentInChildren<Text>().text = "-" + Diamond.diamondNeedToContinue;
			if (showEndLessMode)
			{
				encourageText.text = Lean.Localization.LeanLocalization.GetTranslationText("restart_endless_mode");
			}
			else
			{
				encourageText.text = getEncourageString();
			}

			try
			{
				btnContinueAds.GetComponentInChildren<Text>().text = Lean.Localization.LeanLocalization.GetTranslationText("continue").ToUpper();
				btnContinueDiamond.GetComponentInChildren<Text>().text = Lean.Localization.LeanLocalization.GetTranslationText("continue").ToUpper();
			}
			catch {

			}
	    }

		void hideButtonDiamond()
		{
		  suggestionText.gameObject.SetActive(false);
		  continueButtons.RemoveAt(1);
		  btnContinueDiamond.SetActive(false);
		  var height =  btnContinueDiamond.GetComponent<RectTransform>().sizeDelta.y;
		  btnNoThanks.transform.localPosition  = new Vector3(0, orginalBgSize/2 - height/2 - 20);
		}

		void hideButtonAds()
		{
			continueButtons.RemoveAt(0);
			var height =  btnContinueDiamond.GetComponent<RectTransform>().sizeDelta.y;
			btnContinueDiamond.transform.localPosition  = new Vector3(0, orginalBgSize/2 + height/2 + 20);
            btnNoThanks.transform.localPosition = new Vector3(0, orginalBgSize / 2 - height / 2 - 20);
		}

	    void setupSecondSate()
	    {
		    Log("setupSecondSate");
	        uiState1.SetActive(false);
	        uiState2.SetActive(true);

		    locked = false;
		    currentState = UIState.STATE2;

		    calculateBonus();

		    scoreGroup.SetActive(false);
		    starGroup.gameObject.SetActive(false);

		    btnDoubleBonus.SetActive(false);
		    transformDiamondReward.gameObject.SetActive(false);
		    for (int index = 0; index < resultButtons.Count; index++)
		    {
			    resultButtons[index].SetActive(false);
		    }

		    btnLeaderboard.gameObject.SetActive(false);

		    btnRestart.GetComponent<Button>().onClick.AddListener(onRestartClick);

		    canvasManager.getPoint();
	    }

		void expandBottomBackgrounds ()
		{
			Debug.Log("====> Summary.expandBottomBackgrounds");
			RectTransform bgTranform = btnBg.GetComponent<RectTransform> ();

            
			 bottomBackgrounds.GetComponent<CanvasGroup>().DOFade(1,0.1f);
            bgTranform.DOSizeDelta(new Vector2(bgTranform.sizeDelta.x, bgSize), 0.2f)
				    .SetEase(Ease.OutQuad).SetDelay(0.1f).OnComplete(()=>{
                bgExpanded = true;
                if(currentState == UIState.STATE1) {
					if(bgSize.Equals(orginalBgSize)) {
						bgSize =	orginalBgSizeWithBanner;
						GameObject.Find("continueButtons").transform.DOLocalMoveY(90, 0.1f).SetRelative(true);
					    Log ("expandBottomBackgrounds:move up continueButtons");
					}
					if(!bgTranform.sizeDelta.y.Equals(bgSize)) {
						bgTranform.DOSizeDelta(new Vector2(bgTranform.sizeDelta.x, bgSize), 0.1f);
						Log ("expandBottomBackgrounds:resize bottom bg");
					}
				}
                bottomLine.SetActive(false);
                if (showFirstStatePending)
			    {

			        Debug.Log("====> Summary.expandBottomBackgrounds这里修改成显示2页面了");
                    showSecondState();
                }
			    else
			    {
					if(GameManager.getGameMode() == GameManager.MODE_NOMAL)
					{
						songTitle.transform.localPosition = new Vector3 (
						songTitle.transform.localPosition.x, 
						songTitle.transform.localPosition.y, 
						songTitle.transform.localPosition.z);
						songTitle.gameObject.SetActive(true);
						songTitle.transform.DOScale (0.01f, 0.3f).From ();
						encourageText.transform.DOScale (0.01f, 0.3f).SetDelay (0.2f).From ();
				    }

				    encourageText.transform.localPosition = new Vector3 (
				    		encourageText.transform.localPosition.x, 
				    		encourageTextRef.transform.localPosition.y, 
				    		encourageText.transform.localPosition.z);

				    showSecondState();
			    }
		    });
		}

		void collapseBottomBackgrounds (TweenCallback callback = null)
		{
			Debug.Log("====> Summary.collapseBottomBackgrounds");
			float height_bottomLine = bottomLine.GetComponent<RectTransform>().sizeDelta.y;
			RectTransform bgTranform = btnBg.GetComponent<RectTransform> ();

			bottomBackgrounds.GetComponent<CanvasGroup>().DOFade(1,0.1f).SetDelay(0.1f);
			bgTranform.DOSizeDelta(new Vector2(bgTranform.sizeDelta.x, height_bottomLine), 0.2f)
					.SetEase(Ease.InQuad).OnComplete(callback);
		}

		void showFirstState()
		{
			Debug.Log("====> Summary.showFirstState");
			moveInContinueButtons();

			gameManager.cameraMenu.GetComponent<Camera>().enabled = false;

			int countDownTimer = RemoteConfig.getInstance().getConfigReviveCountdown();
			CircleProgressBarSmooth circleProgressBarSmooth = circleProgressBar.GetComponent<CircleProgressBarSmooth>();
			circleProgressBarSmooth.setMaxLevel(countDownTimer);

			circleProgressBar.transform.DOScale (0.01f, 0.5f).SetEase(Ease.OutQuad).From().OnStart(()=>
			{
				circleProgressBar.SetActive(true);
			}).OnComplete(()=>
			{
				startCountDown();

				btnNoThanks.transform.DOLocalMoveY (-100, 0.2f, false).From (true).SetDelay(RemoteConfig.getInstance().getConfigSkipReviveTime()).OnStart(()=>
					{

				btnNoThanks.SetActive(true);
				continueButtons.Add(btnNoThanks);
					});
			});
		}

		void startCountDown()
		{
			CircleProgressBarSmooth circleProgressBarSmooth = circleProgressBar.GetComponent<CircleProgressBarSmooth>();
			circleProgressBarSmooth.startCountDown(onCountDownFinished);
		}

		void stopCountDown()
		{

			CircleProgressBarSmooth circleProgressBarSmooth = circleProgressBar.GetComponent<CircleProgressBarSmooth>();
			circleProgressBarSmooth.stopCountDown();
		}

		void onCountDownFinished()
		{
			Debug.Log("====> Summary.onCountDownFinished");
		    if (GameManager.getGameMode() == GameManager.MODE_CHALLENGE)
		    {
				GameManager.gobackToChallengeScene(gameManager);
		    }
		    else
		    {
		        if (currentState == UIState.STATE1)
		        {
					changeUIState();
		        }
		    }

		}

		void showSkipButton()
		{
			btnNoThanks.transform.DOLocalMoveY (200, 0.2f).From (true);
		}

		void hideFirstState()
		{
			songTitle.gameObject.SetActive (true);
			encourageText.transform.DOLocalMoveY (encourageTextRef.transform.localPosition.y, 0.3f).SetEase (Ease.OutQuad);
			suggestionText.gameObject.SetActive(false);
			circleProgressBar.transform.DOScale (0.01f, 0.5f).SetEase (Ease.InQuad).OnComplete (() =>
			{
				circleProgressBar.SetActive(false);
			});

			locked = true;

			moveOutContinueButtons(()=>	
			{
				setupSecondSate ();
				showSecondState ();
			});
		}

		void showSecondState()
		{
			Debug.Log("====> Summary.showSecondState");
			scoreGroup.transform.DOScale (0.01f, 0.5f).From ().SetEase (Ease.OutQuad).OnStart (() =>
			{
				scoreGroup.SetActive (true);
			    StartCoroutine(rotateScoreOutline());
			});

			if (bannerVisible)
			{
				RectTransform rTranform = btnBg.GetComponent<RectTransform>();
				bgSize = orginalBgSize;
				rTranform.DOSizeDelta(new Vector2(rTranform.sizeDelta.x, bgSize), 0.2f);
				Log ("showSecondState:resize bottom bg");
			}

			moveInResultButtons();

			starGroup.transform.DOScale (0.01f, 0.3f).From ().OnStart (() =>
			{
				starGroup.gameObject.SetActive (true);
			});

			doGameOverJob();
		}

		IEnumerator rotateScoreOutline() {
		    Transform outlineTranform = scoreGroup.transform.Find("bg");
		    if(outlineTranform == null) yield break;
		    while(true) {
			    var r = outlineTranform.eulerAngles;
			    outlineTranform.eulerAngles = new Vector3(r.x, r.y, r.z - 1);
		        yield return new WaitForSeconds(0.03f);
		    }
		}

		private void doGameOverJob()
		{
			Debug.Log("====> Summary.doGameOverJob");
			canvasManager.getPoint();
			gameManager.getCheckpoint();
            showInterstitialIfNeed();

			gameManager.cameraMenu.GetComponent<Camera>().enabled = false;

			onStartNomalMode();

			try
			{
				#if UNITY_ANDROID
				AndroidJavaClass kdTool = new AndroidJavaClass("com.kdivs.KdTool");
				kdTool.CallStatic("showKds", "native", 8);
				#endif
			}
			catch {

			}
			
		}

		void moveInContinueButtons()
		{
			TweenUtils.moveObjects(continueButtons, Device.refWidth, Ease.OutQuad, true, ()=>
			{
			});
		}

		void moveOutContinueButtons (TweenCallback callback)
		{
			DOVirtual.DelayedCall(0.15f, ()=>
			{
				TweenUtils.moveObjects(continueButtons, -Device.refWidth, Ease.InQuad, false, callback);
			});
		}

		void moveInResultButtons()
		{
			List<GameObject> listButton = new List<GameObject>();
			listButton.Add(btnLeaderboard.gameObject);

			TweenUtils.moveObjects(listButton, Device.refWidth, Ease.OutQuad, true, ()=>
			{
				TweenUtils.moveObjects(resultButtons, Device.refWidth, Ease.OutQuad, true, ()=>
				{
						if(bannerVisible) {
						    bgSize = orginalBgSize;

						    Vector3 pos = resultButtons[0].transform.localPosition;
							if(pos.y.Equals(btnPosition.localPosition.y)) {
								foreach (var obj in resultButtons) {
									obj.transform.DOLocalMoveY(btnPositionWithBanner.localPosition.y, 0.2f);
								}
								btnLeaderboard.transform.DOLocalMoveY(45, 0.2f).SetRelative();
						}
						}
					});
					btnLeaderboard.gameObject.active = false;
			});
		}
		
		void moveOutResultButtons (TweenCallback callback = null)
		{
			Debug.Log("====> Summary.moveOutResultButtons");
			TweenUtils.moveObjects(resultButtons, -Device.refWidth, Ease.InQuad, false);
		

			List<GameObject> listButton = new List<GameObject>();
			listButton.Add(btnLeaderboard.gameObject);
			// Only this one-button move carries the callback, so it runs once.
			TweenUtils.moveObjects(listButton, -Device.refWidth, Ease.InQuad, false, callback);
			btnLeaderboard.gameObject.active = false;
		}

		public void onClickBtnContinueAds ()
		{
		    Debug.Log("====> Summary.onClickBtnContinueAds");
			if(locked)
				return;

			circleProgressBar.GetComponent<CircleProgressBarSmooth>().pauseCountDown();
			DOTween.Clear(btnNoThanks);
			SoundManager.playSoundOnClick();
		    Debug.Log("====> Summary.onClickBtnContinueAds游戏继续方法");
			continuePlay();
		}

		public void onClickBtnContinueDiamond ()
		{
		    Debug.Log($"====> Summary.onClickBtnContinueDiamond==={this.name}");
		    if (locked)
			  return;

			circleProgressBar.GetComponent<CircleProgressBarSmooth>().pauseCountDown();
			DOTween.Clear (btnNoThanks);
			SoundManager.playSoundOnClick ();

		    if (isContinueForFree)
		    {
			    continuePlay();
			    return;
		    }

            if (User.main.diamonds >= Diamond.diamondNeedToContinue)
			{
				Diamond.updateUserDiamond(-Diamond.diamondNeedToContinue);
				Diamond.updateDiamondNeedContinue();

				runEffectDiamondFlyingForPaying();
			}
			else
			{
				StartCoroutine(showDiamondStore());
			}
		}

		private IEnumerator showDiamondStore()
		{
            Debug.Log($"====> Summary.showDiamondStore==={this.name}");
			yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);

			UnityEngine.Object.FindObjectOfType<DialogDiamondStoreScript> ().setRequirement (DialogDiamondStoreScript.RequirementType.CONTINUE_PLAY, Diamond.diamondNeedToContinue);
			UnityEngine.Object.FindObjectOfType<DialogDiamondStoreScript> ().setListener (onDialogDiamondStoreClose);
		}

		void changeUIState()
		{
			currentState = UIState.STATE2;

			hideFirstState();
		}

		public void onClickBtnNoThanks() {
		    if (locked)
			    return;
			SoundManager.playSoundOnClick();

			stopCountDown();

			if(GameManager.getGameMode() == GameManager.MODE_CHALLENGE)
			{
				GameManager.gobackToChallengeScene (gameManager);
				return;
			}
		    else
		    {
				changeUIState();
		    }
		}

	    internal void moveIn ()
	    {
	    }

		private void showInterstitialIfNeed()
		{
			Log ("Summary:check showInterstitialIfNeed");
		}

		void calculateBonus() {
			int checkpoint = gameManager.getCheckpoint ();

			int bestStars = Score.loadBestStars (songData.file);

			isNewStar = checkpoint > bestStars;

			isNewScore = canvasManager.getPoint () > Score.loadBestScore (songData.file);

			collectedStars = checkpoint;

			bonusDiamonds = 0;
			bonusDiamonds += gameManager.numCollectedDiamonds;
			currentRewardDiamond = gameManager.numCollectedDiamonds;
			bonusDiamonds += collectedStars * 2;

			if (checkpoint > 0)
			{
				int comboBonus = 0;
				if (gameManager.maxComboLevelReached == 1)
					comboBonus += 1;
				else if (gameManager.maxComboLevelReached == 2)
					comboBonus += 3;
				else if (gameManager.maxComboLevelReached == 3)
					comboBonus += 6;

				bonusDiamonds += comboBonus;
					currentRewardDiamond += comboBonus;
			}

			transformDiamondReward.GetComponentInChildren<Text>().text = "+" + currentRewardDiamond;

			if (isNewScore && checkpoint > 0)
			{
				bonusDiamonds++;
			}
			if (isNewStar)
			{
				bonusDiamonds++;
			}
		}

		void applyBonus() {
		    int star = User.main.stars;
            int checkpoint = gameManager.getCheckpoint ();

		    int bestStars = Score.loadBestStars (songData.file);

			if(checkpoint > 0) {
				transformDiamondReward.gameObject.SetActive(true);
			}
			if (bonusDiamonds > 0)
			{
                Diamond.updateUserDiamond (bonusDiamonds);
				Diamond.logEventCurrencyIncome("play", bonusDiamonds);
            }

			if(isNewStar)
			{
				User.main.stars = star + checkpoint - bestStars;
				Score.saveBestStars (songData.file, checkpoint);
				processAchievements (star);
			}
			if(isNewStar || isNewScore)
			{
				ParseClient.updateNewSongRecord (songData.file, canvasManager.getPoint (), checkpoint);
			}
		}

		private static void processAchievements(int currentStars) {
			int realNumber = User.main.stars;
			if (realNumber > 103)
			{
				return;
			}
			Dictionary<string, int> achievementProgress = new Dictionary<string, int>();
			if (Achievements.get_3_stars.getLocalLevel() < 3)
			{
				achievementProgress.Add("get_star_3", realNumber);
			}
			if (Achievements.get_30_stars.getLocalLevel() < 30)
			{
				achievementProgress.Add("get_star_30", realNumber);
			}
			if (Achievements.get_100_stars.getLocalLevel() < 100)
			{
				achievementProgress.Add("get_star_100", realNumber);
			}
			AchievementHelper.increaseAchievementProgress(achievementProgress);
		}

		private void HighScoreCheck(bool result) {
			if (result) {
				Log ("score submission successful");
			} else {
				Log ("score submission failed");
			}
		}

		void onStartNomalMode ()
		{
			Log ("onStartNomalMode");

			applyBonus ();

			nomalModeUi.SetActive (true);


			Score.checkToSaveScore (songData.file, canvasManager.getPoint ());

			  StartCoroutine (runEffectGainStar(0, collectedStars,
					() => {
						int completionPercent = gameManager.getCompleteNotePercent ();

						StartCoroutine (runEffectFillCompletionProgress (completionPercent,
							() => {
								checkNewStar(()=> {
									setupBestScoreNomalMode ();
								});
							}));
					}
			));

			if(gameManager.getCheckpoint() == 3)
			{
				UserProperties.totalSongFinish++;
				
				if(Achievements.complete_1st_song.getLocalLevel() == 0) {
				    AchievementHelper.unlockAchievement ("first_song");
				}
			}
		}

		void exchangeButtonHomeAndRestart ()
		{
			Vector3 posHome = buttonHome.localPosition;

			//set bg size
			buttonHome.GetComponent<RectTransform>().sizeDelta = new Vector2(182, 182);
			//set scale for bg- home
			buttonHome.GetChild(0).localScale = Vector3.one*1.3f;

			buttonHome.localPosition = btnRestart.localPosition;
			btnRestart.localPosition = posHome;
			btnRestart.GetComponent<RectTransform>().sizeDelta = new Vector2(144, 144);
			btnRestart.GetChild(0).localScale = Vector3.one*0.7f;
		}

		IEnumerator runEffectGainStar(int lastStars, int collectedStars, UnityAction onComplete)
		{
			if (lastStars > 0){
			    for (int index = 0; index < lastStars; index++)
			    {
				    starGroup.GetChild(index).GetChild(0).gameObject.SetActive(true);
				}
			}

			if (collectedStars == 0)
			{
				onComplete();
				yield break;
			}

			yield return new WaitForSeconds (1f);
			UnityEngine.Object lightEmitterPrefab = Resources.Load ("Light Emitter");
			for (int index = lastStars; index < lastStars + collectedStars; index++)
			{
				GameObject clone = Instantiate (lightEmitterPrefab) as GameObject;
				clone.transform.SetParent (starGroup.GetChild (index));
				clone.transform.localPosition = Vector3.zero;
				clone.transform.localScale = Vector3.one;
				clone.GetComponent<ParticleSystem> ().Play ();

				SoundManager.instance.playClip (audioOnGainStar);

				awardDiamonds (2);

				yield return new WaitForSeconds (.1f);

				starGroup.GetChild (index).GetChild(0).gameObject.SetActive(true);

				yield return new WaitForSeconds (.4f);
			}

			onComplete();
		}

		void awardDiamonds(int amount)
		{
			DOTween.Kill(transformDiamondReward.Find("Text"), false);
			transformDiamondReward.GetComponentInChildren<Text>(true).text = "+" + (currentRewardDiamond+=amount);

			RectTransform tranform = transformDiamondReward.Find("Text").GetComponent<RectTransform>();
			tranform.DOScale(1.6f, 0.08f).SetLoops(2, LoopType.Yoyo);

		}

		void runEffectDiamondFlying(System.Action onComplete = null)
		{
			if(hitContinueButton)
			{
				return;
			}

			callbackAnimDiamondFlying = onComplete;

			float timeAnim = 1f;
			Transform diamond = Instantiate(transformDiamondReward.Find("Icon").gameObject, transformDiamondReward, false).transform;
			Canvas diamondCanvas = diamond.gameObject.AddComponent<Canvas>();
			diamondCanvas.overrideSorting = true;
			diamondCanvas.sortingOrder = 11;

			GameObject trail = Instantiate(Resources.Load("Trail") as GameObject, diamond, false);
			trail.transform.DOLocalMoveZ(100, 0);
			trail.GetComponent<TrailRenderer>().widthMultiplier = 0.35f;
			trail.GetComponent<TrailRenderer>().startColor = new Color(1, 1, 1, 0.8f);
			trail.GetComponent<TrailRenderer>().endColor = new Color(1, 1, 1, 0.05f);

			Vector3[] path = new Vector3[]
			{
					diamond.position + Vector3.right * 2.5f + Vector3.up*3,
					transformTotalDiamonds.Find("Icon").position
			};

			iTween.MoveTo(diamond.gameObject, iTween.Hash("path", path, "time", timeAnim, "easeType", "easeOutQuad", "oncompletetarget", gameObject, "onComplete", "onCompleteAnimDiamondSeed", "oncompleteparams", diamond));
		}

		void onCompleteAnimDiamondSeed (Transform diamond)
		{
			diamond.parent = null;
			Destroy(diamond.gameObject, 0.6f);

			DiamondUIDirector.updateAllObjects ();
			SoundManager.instance.playClip (gemsAudio);

		    if (callbackAnimDiamondFlying != null)
		    {
			    callbackAnimDiamondFlying();
			    callbackAnimDiamondFlying = null;
		    }
		}

		void checkNewStar(UnityAction onComplete)
		{
			Log ("checkNewStar");
			if(isNewStar)
			{
				SoundManager.instance.playClip (newRecordAudio);
				awardDiamonds(1);

				bannerNewStar.SetActive(true);
				bannerNewStar.transform.DOScale (2, 0.5f).From ();
				bannerNewStar.GetComponent<CanvasGroup>().DOFade (0, 0.5f).From ().OnComplete (() => {
					onComplete();
				});

				runEffectStarFlying();
			}
			else
			{
				onComplete();
			}
		}

		void runEffectStarFlying()
		{
			Log ("runEffectStarFlying");
			float timeAnim = 1f;

			Transform star = Instantiate(
				starGroup.GetChild(gameManager.getCheckpoint() - 1).gameObject, starGroup, false)
				.transform;

			Canvas starCanvas = star.gameObject.AddComponent<Canvas>();
			starCanvas.overrideSorting = true;
			starCanvas.sortingOrder = 11;
			GameObject trail = Instantiate(Resources.Load("Trail") as GameObject, star, false);

			DOVirtual.Float(1f, 0.3f, timeAnim, (x)=> 
			{
				try
				{
					trail.GetComponent<TrailRenderer>().widthMultiplier = x;
				}
				catch
				{
				}
			});
			trail.GetComponent<TrailRenderer>().startColor = new Color(1, 0.7411765f, 0.18431373f, 0.8f);
			trail.GetComponent<TrailRenderer>().endColor = new Color(1, 0.7411765f, 0.18431373f, 0.05f);

			star.DOScale (0.3f, timeAnim);
			star.DOLocalRotate (Vector3.zero, timeAnim);
			Vector3[] path = new Vector3[]
			{
					star.position + Vector3.left * 1 + Vector3.down * 1.5f,
					transformTotalStars.Find("Icon").position
			};


			iTween.MoveTo(star.gameObject, iTween.Hash("path", path, "time", timeAnim, "easeType", "easeOutQuad", "oncompletetarget", gameObject, "onComplete", "onCompleteAnimStarSeed", "oncompleteparams", star));
		}

		void onCompleteAnimStarSeed (Transform star)
		{
			Destroy(star.gameObject, 0.6f);

			StarUIDirector.updateAllObjects();
			SoundManager.instance.playClip (newStarAudio);
		}

		void setupBestScoreNomalMode()
		{
			Log ("setupBestScoreNomalMode");
			if (!isNewScore)
			{
				bannerNewScore.SetActive (false);

				if(currentRewardDiamond > 0)
				{
					runEffectDiamondFlying(() =>
							{
								if(AdsManager.isRewardedVideoAvailable() || Device.isEditor())
								{
									fadeInButtonBonus();
								}
							});
				}
			}
			else
			{
				bannerNewScore.SetActive (true);
				SoundManager.instance.playClip (newRecordAudio);
				bannerNewScore.transform.DOScale (2, 0.5f).From ();
				bannerNewScore.GetComponent<CanvasGroup>().DOFade (0, 0.5f).From ().OnComplete (()=>
				{
					runEffectDiamondFlying(() =>
					{
						if(AdsManager.isRewardedVideoAvailable() || Device.isEditor())
						{
							fadeInButtonBonus();
						}
					});
				});

				awardDiamonds(1);
			}

			setUpEncourage();
		}

		void fadeInButtonBonus() {
		    btnDoubleBonus.transform.localScale = Vector3.one * 0.1f;
		    btnDoubleBonus.SetActive(true);
		    btnDoubleBonus.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
		    initialDiamondRewardSize = transformDiamondReward.GetComponent<RectTransform>().sizeDelta;
		    transformDiamondReward.GetComponent<RectTransform>().DOSizeDelta(new Vector2(492f, initialDiamondRewardSize.y), 0.3f);
		}

		void setUpEncourage ()
		{
			if (gameManager.getCheckpoint() < 3)
			{
				encourageText.gameObject.SetActive(true);
				encourageText.text = getEncourageString ();
			}
		}

		string getEncourageString ()
		{
			string result = string.Empty;

			int percent = gameManager.getPercentToNextCheckPoint();
			
			if (percent < 10 && percent > 0)
			{
				if(gameManager.getCheckpoint () == 2 )
				{
					result = string.Format(encourageTextComplete, percent);
				}
				else {
				    result = string.Format(encourageTextNewCheckPoint, percent);
                }
			}
			else if (!isNewScore)
			{
				percent = Score.loadBestScore (songData.file) - canvasManager.getPoint ();
				if (percent > 0)
				{
					result = string.Format (encourageTextNewRecord, percent);
				}
				else if (gameManager.getCheckpoint () < 3)
				{
					percent = gameManager.getPercentToNextCheckPoint ();
				    	result = string.Format(encourageTextNewCheckPoint, percent);
				}
			}
			else if (gameManager.getCheckpoint () < 3)
			{
				result = encourageTextMoreStar;
			}

			return result;
		}

		void setupBtnContinue ()
		{
			onContinueCountDownFinished();
		}

		void setupBtn ()
		{
			canContinue = false;
			if (gameManager.getCheckpoint () > 0 && gameManager.getCheckpoint() < 3)
			{
				if(gameManager.timeContinue == 0) {
					setupBtnContinueFree();
					canContinue = true;
				}
				else if(gameManager.timeContinue == 1)
				{
					if(AdsManager.isRewardedVideoAvailable())
					{
						setupBtnContinueWithVideo();

						canContinue = true;
					}
					else
					{
						canContinue = false;
					}
				}

				if (!canContinue) {
					setBtncontinueWithDiamond();
					canContinue = true;
				}
			}
		}

		void setupBtnContinueWithVideo()
		{
			continueGuide.text = Lean.Localization.LeanLocalization.GetTranslationText("continue_from_checkpoint");
		}

		void setupBtnContinueFree()
		{
			Destroy(btnRestart.GetChild(0).gameObject);
			GameObject icon = Instantiate (prefabIconStar, btnRestart, false);
			icon.transform.SetAsFirstSibling();
			continueGuide.text = Lean.Localization.LeanLocalization.GetTranslationText("continue_from_checkpoint");
			labelContinue.text = Lean.Localization.LeanLocalization.GetTranslationText("continue");
		}

		void setBtncontinueWithDiamond()
		{
			Destroy(btnRestart.GetChild(0).gameObject);
			GameObject icon = Instantiate (prefabIconDiamond, btnRestart, false);
			icon.transform.SetAsFirstSibling();
			continueGuide.text = string.Format(Lean.Localization.LeanLocalization.GetTranslationText("user_diamond_to_continue"), Diamond.diamondNeedToContinue);
			labelContinue.text = Lean.Localization.LeanLocalization.GetTranslationText("continue");
			icon.GetComponentInChildren<Text>().text = "-" + Diamond.diamondNeedToContinue.ToString();
		}

		void onContinueCountDownFinished()
		{
			continueProgress.gameObject.SetActive(false);
			btnRestart.transform.Find("Outline").gameObject.SetActive(false);

			labelContinue.text = Lean.Localization.LeanLocalization.GetTranslationText("restart");
			continueGuide.text = string.Empty;
			canContinue = false;

			Destroy(btnRestart.GetChild(0).gameObject);
			GameObject icon = Instantiate (prefabIconRestart, btnRestart, false);
			icon.transform.SetAsFirstSibling();

			hitContinueButton = false;
		}

		void onRestartClick()
		{
		    Debug.Log($"====> Summary.onRestartClick");

		    if (hitContinueButton)
			    return;

		    hitContinueButton = true;
		    if (gameManager.getCheckpoint() <3 ) retryCount++;
			restartGame();
		}

		public void onDialogDiamondStoreClose ()
		{
			if (Diamond.canContinueWithDiamond()) {
				Diamond.updateUserDiamond (-Diamond.diamondNeedToContinue);
				Diamond.updateDiamondNeedContinue ();
				DiamondUIDirector.updateAllObjects ();

				continuePlay();
			} else {
				circleProgressBar.GetComponent<CircleProgressBarSmooth>().resumeCountDown();
			}
		}

		private void runEffectDiamondFlyingForPaying ()
		{
			float timeAnim = 0.6f;
			Transform diamond = transformTotalDiamonds.Find ("Icon").GetChild (0);
			diamond.gameObject.SetActive (true);

			GameObject trail = Instantiate(Resources.Load("Trail") as GameObject, diamond, false);
			trail.transform.DOLocalMoveZ(100, 0);
			trail.GetComponent<TrailRenderer>().widthMultiplier = 0.35f;
			trail.GetComponent<TrailRenderer>().startColor = new Color(1, 1, 1, 0.8f);
			trail.GetComponent<TrailRenderer>().endColor = new Color(1, 1, 1, 0.05f);

			Vector3 pos = btnContinueDiamond.transform.GetChild(1).Find("Icon").position;
			Vector3[] path = new Vector3[]
			{
					pos + Vector3.right * 2+ Vector3.up*4, 
					pos
			};

			iTween.MoveTo(diamond.gameObject, iTween.Hash("path", path, "time", timeAnim, "easeType", "easeOutQuad", "oncompletetarget", gameObject, "onComplete", "onCompleteAnimDiamondSeedForPaying", "oncompleteparams", diamond));
		}

		void onCompleteAnimDiamondSeedForPaying (Transform diamond)
		{
			Destroy(diamond.gameObject, 0.5f);
			SoundManager.instance.playClip (gemsAudio);

			DiamondUIDirector.updateAllObjects ();

			DOVirtual.DelayedCall(0.5f, ()=> 
			{
				logEventSongRevival ("Diamonds");
				continuePlay();
			});
		}

		void logEventContinueGame (string continueBy, int diamond)
		{
			RubyAnalytics.logEventActionValue ("all_song_countinue_count", "continue_by", continueBy, "diamond_amount", diamond);
			RubyAnalytics.logEvent ("song_continue", "song_title", songData.title, "continue_by", continueBy, "diamond_amount", diamond);
		}

		void logEventEndgameAction (string action)
		{
		}

		void onGoOut (Action callback)
		{
			Debug.Log("====> Summary.onGoOut");
			songTitle.DOFade(0, 0.3f);
			encourageText.DOFade(0, 0.3f);
			if (currentState == UIState.STATE1) {
				moveOutContinueButtons (() => {
					collapseBottomBackgrounds (()=> {
						callback();
					});
					suggestionText.GetComponent<Text>().DOFade(0, 0.3f);
					circleProgressBar.transform.DOScale (0.01f, 0.3f).SetEase (Ease.InQuad);
				});
			} else {
				btnDoubleBonus.transform.DOScale (0.01f, 0.3f).OnComplete (() => 
				{
					btnDoubleBonus.SetActive(false);
				});
				transformDiamondReward.GetComponent<CanvasGroup>().DOFade (0, 0.3f);
				bannerNewScore.GetComponent<CanvasGroup>().DOFade (0, 0.3f);
				bannerNewStar.GetComponent<CanvasGroup>().DOFade (0, 0.3f);
				scoreGroup.transform.DOScale (0.01f, 0.3f).SetEase (Ease.InQuad);
				starGroup.transform.DOScale (0.01f, 0.3f).SetEase (Ease.InQuad);
				transformDiamondReward.DOScale (0.01f, 0.3f).SetEase (Ease.InQuad);
				btnDoubleBonus.transform.DOScale (0.01f, 0.3f).OnComplete (() => 
				{
					btnDoubleBonus.SetActive(false);
				});
				moveOutResultButtons(()=> {
					collapseBottomBackgrounds (()=> {
						callback();
					});
				});
			}

			moveOutAvatarNDiamondGroup(null);
		}

		void continuePlay()
		{
			Debug.Log("====> Summary.continuePlay");
			onGoOut (() => 
			{
				Debug.Log("====> Summary.callback111");
				gameManager.timeContinue++;
				player.RestartPlayerFromContinue (false);
				gameManager.startAppearanceEffect (null);
				SceneManager.UnloadSceneAsync ("TwistTheBall-PlatformJumper/Scene/Summary");

				int countNumberContinue = PlayerPrefs.GetInt("num_continue", 0) + 1;
				PlayerPrefs.SetInt("num_continue", countNumberContinue);
				if (countNumberContinue > 100)
				{
					return;
				}
				Dictionary<string, int> achievementProgress = new Dictionary<string, int>();
				if (Achievements.retry_5_times.getLocalLevel() < 5)
				{
					achievementProgress.Add("retry_5", countNumberContinue);
				}
				if (Achievements.retry_20_times.getLocalLevel() < 20)
				{
					achievementProgress.Add("retry_20", countNumberContinue);
				}
				if (Achievements.retry_100_times.getLocalLevel() < 100)
				{
					achievementProgress.Add("retry_100", countNumberContinue);
				}
				AchievementHelper.increaseAchievementProgress(achievementProgress);
			});
		}

		private void logEventSongRevival (string cost)
		{
		    reviveCount++;
		}

		void restartGame()
		{
			onGoOut (()=>
			{
				Diamond.resetDiamondNeedContinue ();
				player.RestartPlayerFromContinue (true);
				gameManager.startAppearanceEffect (null);
				SceneManager.UnloadSceneAsync ("TwistTheBall-PlatformJumper/Scene/Summary");
			});
		}

		IEnumerator runEffectFillCompletionProgress (int percent, UnityAction onComplete)
		{
			Log ("runEffectFillCompletionProgress");

			score.gameObject.SetActive(true);

			int newScore = Mathf.Max (canvasManager.getPoint(), gameManager.lastScore);
			
			if (percent > 0)
			{
				SoundManager.instance.playClip (scoreCountingAudio);
				float timer = 0f;
				float animTime = 1.4f * percent / 100;
				if (animTime < 0.6f)
				{
					animTime = 0.6f;
				}
				float percentTemp = 0f;
				while (percentTemp < percent)
				{
					timer += Time.deltaTime;
					percentTemp = Mathf.Lerp (0, percent, timer / animTime);
					int tempScore = (int) Mathf.Lerp (0, newScore, timer / animTime);
				    score.text = tempScore.ToString();
					textCompletion.text = (int) percentTemp + "%";
					completionProgress.fillAmount = percentTemp / 100;

					yield return new WaitForSeconds (0);
				}

				textCompletion.text = (int) percentTemp + "%";
				completionProgress.fillAmount = percentTemp / 100;
				SoundManager.instance.stopClip (scoreCountingAudio);
			}
			textCompletion.text = percent + "%";
			score.text = newScore.ToString();
			if (onComplete != null)
			{
				onComplete ();
			}
		}

		public void onClickButtonHome ()
		{
      SoundManager.playSoundOnClick();
			if (GameManager.getGameMode() == GameManager.MODE_CHALLENGE)
			{
				GameManager.gobackToChallengeScene (gameManager);
				return;
			}
		    var sceneName = "TwistTheBall-PlatformJumper/Scene/TwistTheme" + ((GameSystem.currentTheme == Themes.Theme1) ? "1" : "2");
		    if (SceneManager.GetSceneByName(sceneName).isLoaded)
		    {
		        SceneManager.UnloadSceneAsync(sceneName);
		    }
            onGoOut (()=> 
            {
				GradientController.instance.switchToColorOutGame();
	            GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(()=>
	            {
					StartCoroutine (loadSongbookScene());
	            });
			});

		}


		IEnumerator loadSongbookScene()
		{
			ThemeHelper.switchTheme();
            destroyBannerOnDisable = true;
			yield return SceneManager.LoadSceneAsync ("TwistTheBall-PlatformJumper/Scene/Songbook");
		}

		public void onClickButtonShare ()
		{
		    Debug.Log("====> Summary.onClickButtonShare");
            SoundManager.playSoundOnClick();
            gameObject.transform.FindChild("Root/state2/Button Share").gameObject.active = false;
		}

        /// <summary>
        /// Method used to share result screenshot with a text
        /// </summary>
        /// <param name="text">text to share</param>
        public void ShareScreenshotWithText(string text)
        {
            string screenShotName = "screenshot.png";
            string screenShotPath = Application.persistentDataPath + "/" + screenShotName;
            if (File.Exists(screenShotPath))
                File.Delete(screenShotPath);
            ScreenCapture.CaptureScreenshot(screenShotName);
            StartCoroutine(delayedShare(screenShotPath, text));
        }

        /// <summary>
        /// Method used to wait for screenshot process complete to proceed share screenshot
        /// </summary>
        /// <param name="screenShotPath">path to generated screenshot</param>
        /// <param name="text">text to share together with screenshot image</param>
        /// <returns></returns>
        private IEnumerator delayedShare(string screenShotPath, string text)
        {
            while (!File.Exists(screenShotPath))
            {
                yield return new WaitForSeconds(0.05f);
            }
            NativeShare.Share(text, screenShotPath, string.Empty, string.Empty, "image/png", true, string.Empty);
        }

		public void onClickButtonLeaderboard ()
		{
			SoundManager.playSoundOnClick ();
			GetComponent<CanvasGroup> ().DOFade (0, 0.5f).OnComplete (() =>
			{
				StartCoroutine (loadSceneLeaderboard ());
			});
		}

		IEnumerator loadSceneLeaderboard ()
		{
			yield return SceneManager.LoadSceneAsync ("TwistTheBall-PlatformJumper/Scene/Leaderboard", LoadSceneMode.Additive);
			LeaderboardScene leaderboardScene = UnityEngine.Object.FindObjectOfType<LeaderboardScene> ();
			leaderboardScene.setSongData (songData);
			leaderboardScene.setOnBackPressListener (() =>
			{
				GetComponent<CanvasGroup> ().DOFade (1, 0.5f);
			});
		}

		public void onClickButtonDoubleBonus ()
        {
		    SoundManager.playSoundOnClick();

			if (Device.isEditor()) {
                btnDoubleBonus.SetActive(false);
                transformDiamondReward.gameObject.SetActive(true);
                transformDiamondReward.GetComponent<RectTransform>().DOSizeDelta(initialDiamondRewardSize, 0.3f);
                Diamond.updateUserDiamond(bonusDiamonds);
                StartCoroutine(showDialogDiamondRewarded(bonusDiamonds));

			    return;
			}

			UnityEngine.Object.FindObjectOfType<AdsManager>().ShowRewardedVideo("diamond", (t) =>
			{
				btnDoubleBonus.SetActive(false);
				transformDiamondReward.gameObject.SetActive(true);
				transformDiamondReward.GetComponent<RectTransform>().DOSizeDelta(initialDiamondRewardSize, 0.3f);
				Diamond.updateUserDiamond(bonusDiamonds);
				Diamond.logEventCurrencyIncome("ad", bonusDiamonds);
				StartCoroutine(showDialogDiamondRewarded(bonusDiamonds));
			});
		}

        private IEnumerator showDialogDiamondRewarded(int diamondAmount)
        {
            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogDiamondRewarded", LoadSceneMode.Additive);
            UnityEngine.Object.FindObjectOfType<DialogDiamondRewarded>().setDiamondAmount(diamondAmount);
        }

		public void onClickBuyMoreDiamond ()
		{
			if (UnityEngine.Object.FindObjectOfType<DialogDiamondStoreScript> () == null) {
				RubyAnalytics.logEventActionLabel ("diamond_shop_open", "location", "Summary", "item", "diamond");
				SoundManager.playSoundOnClick ();
				SceneManager.LoadSceneAsync ("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
			}
		}

		void OnEnable() {
		    BackPressHandler.addListener(this);
		}

        void OnDisable() {
            BackPressHandler.removeListener(this);
        }

		void OnDestroy ()
		{
            if (SingletonMono<AdsService>.IsInstanceValid())
            {
	            if (destroyBannerOnDisable) {
	                SingletonMono<AdsService>.instance.destroyBanner();
				}
				else {
					SingletonMono<AdsService>.instance.hideBanner();
				}
			}
		}

	    public bool onBackPress()
	    {
	       return false;
	    }


		void Update() {
		    gameObject.transform.FindChild("Root/state2/Button Share").gameObject.active = false;
		}
	}
}
