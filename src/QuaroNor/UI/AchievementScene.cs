/*
 * Runs the achievement screen. On start it builds one AchievementItem row per catalogue entry
 * under the vertical group, sets up the share and game-service rows, and plays entry tweens.
 * Scrolling fades in a top gradient. Claiming a reward or sharing plays a diamond fly-to-counter
 * animation that redraws the row when done. Leaving the screen plays exit tweens, restores the
 * Songbook view and unloads this scene. The back key is routed to the same exit through
 * BackPressHandler.
 */
using QuaroNor;
using QuaroNor.UI;
using System;
using System.IO;
using CloudOnce;
using Lean.Localization;
using DG.Tweening;
using TwitterKit.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace QuaroNor.UI
{
	public class AchievementScene : MonoBehaviour, BackPressListener {
		public GameObject itemPrefab;
		public GameObject itemConnectGpgs;
		public GameObject itemShareFB;
		public GameObject itemShareTT;
		public Transform verticleGroup;
		public Transform buttonBack;
		public Transform transformTotalDiamonds;
		public CanvasGroup fadingGroup;
		public Image touchBlocker;
		public Image topGradient;
		public AudioClip rewardAudio;
		public AudioClip gemsAudio;
		private float zeroRef;
		private float itemHeightNPadding;
		private int numItemsPerScreen;

		private void Log(object message){
			Utils.Log ("AchievementScene:", message);
		}

		private float originVerticleGroupPosY;


		/// <summary>
		/// Share rows already marked for today are switched to their "available tomorrow" state
		/// before the list is built.
		/// </summary>
		void Start(){
			GameSystem.currentScene = "Achievement";
			if (AchievementHelper.isSharedFacebook ()) {
				updateShareItem (itemShareFB);
			}
			if (AchievementHelper.isSharedTwitter ()) {
				updateShareItem (itemShareTT);
			}
			bool isAndroid = Application.platform == RuntimePlatform.Android;
			if(itemConnectGpgs != null) {
				// Android shows the game-services icon and its localized title; every other
				// platform shows the Game Center icon.
				itemConnectGpgs.transform.Find ("Icon").Find ("GameServices").gameObject.SetActive (isAndroid);
				itemConnectGpgs.transform.Find ("Icon").Find ("GameCenter").gameObject.SetActive (!isAndroid);

				if(isAndroid){
					itemConnectGpgs.transform.Find ("Title").GetComponent<Text> ().text = LeanLocalization.GetTranslationText ("connect_gpgs");
				}
			}
			setupListAchievement ();
			hideConnectItem();
			originVerticleGroupPosY = verticleGroup.localPosition.y;
			verticleGroup.GetComponent<CanvasGroup> ().alpha= 1;
			zeroRef = verticleGroup.localPosition.y;
			// One row step is the prefab height plus layout spacing. Example: a height of 150 and
			// spacing of 10 give 160, and a viewport of 1000 gives 1000 / 160 = 6 rows, plus 2 for
			// 8.
			itemHeightNPadding = itemPrefab.GetComponent<RectTransform> ().sizeDelta.y + verticleGroup.GetComponent<VerticalLayoutGroup> ().spacing;
			numItemsPerScreen = (int)(verticleGroup.parent.GetComponent<RectTransform> ().rect.size.y / itemHeightNPadding) + 2;
			startAppearanceEffect ();
		}

		private void startAppearanceEffect(){
			buttonBack.DOLocalMoveX (-300, 0.3f).From (true);
			fadingGroup.DOFade (0, 0.3f).From ();
			for (int i = 0; i < verticleGroup.childCount; i++) {
				RectTransform rect = verticleGroup.GetChild (i).GetComponent<RectTransform>();
				// Each row grows from zero width, and each later child starts 0.1 s after the one
				// before it.
				rect.DOSizeDelta (new Vector2(0, rect.sizeDelta.y), 0.5f).SetDelay((i-1) * 0.1f).From().SetEase (Ease.OutQuad);
			}
		}

		private void startDisappearanceEffect(TweenCallback onComplete = null){
			// The blocker swallows touches while the exit tweens run. Stopping the ScrollRect
			// keeps inertia from moving the list during the fade.
			touchBlocker.raycastTarget = true;
			verticleGroup.parent.GetComponent<ScrollRect> ().StopMovement ();
			buttonBack.DOLocalMoveX (-300, 0.3f).SetRelative ();
			transformTotalDiamonds.DOLocalMoveX (300, 0.3f).SetRelative ();
			fadingGroup.DOFade (0, 0.3f);
			topGradient.DOFade (0, 0.3f);
			verticleGroup.GetComponent<CanvasGroup> ().DOFade (0, 0.2f).SetEase(Ease.OutQuad).OnComplete (() => {
				if(onComplete != null){
					onComplete();
				}
			});
		}

		public int calculateTopItemIndex(){
			// Example: a list scrolled 400 units past its start, with a 160-unit row step, gives
			// index 2. Scrolling above the start is clamped to 0.
			int topItemIndex = (int)((verticleGroup.localPosition.y - zeroRef) / itemHeightNPadding);
			topItemIndex = Mathf.Max (0, topItemIndex);
			return topItemIndex;
		}

		public void onScrollListener(Vector2 position){
			// The gradient reaches full opacity after 250 units of scroll. For example, 125 units
			// gives alpha 0.5.
			float ratio = Mathf.Clamp01 ((verticleGroup.localPosition.y - originVerticleGroupPosY) / 250);
			topGradient.color = Utils.setAlpha (Color.white, ratio);
		}

		private bool needShowConfirmSignGameService(){
			if (Cloud.IsSignedIn) {
				return false;
			} else {
				// A missing key reads as 1, so the confirmation is wanted until that key is set to
				// something else.
				return PlayerPrefs.GetInt (Constant.KEY_CONFIRM_SIGN_IN_GAME_SERVICE, 1) == 1;
			}
		}

		public void signInGameService(){
			SoundManager.playSoundOnClick ();
			Cloud.SignIn (true, (bool success) => {
				if (success) {
					PlayerPrefs.SetInt (Constant.KEY_CLOUD_ONCE_SIGNED_IN, 1);
					foreach (var item in AchievementHelper.achievementItemData) {
						// we can unlock now if current level is satisfied
						if (!item.achievement.IsUnlocked && item.achievement.getLocalLevel () >= item.maxLevel) {
							item.achievement.Unlock ();
						}
					}
					hideConnectItem ();
				}
			});
		}
			
		public void runEffectCollectingDiamond(AchievementItem achievementItem, Action onComplete = null){
			SoundManager.instance.playClip (rewardAudio);

			Transform diamond = achievementItem.iconDiamondReward.transform;
            Transform toDiamond = FindObjectOfType<DiamondUIDirector>().transform.Find("Icon");
			// The counter icon's position is converted into the reward icon's parent space. The
			// clone shares that parent, so it can tween there in local coordinates.
			Vector3 localPos = diamond.parent.InverseTransformPoint (toDiamond.position);

			var diamondClone = Instantiate (diamond.gameObject, diamond.parent, true);
			// Its own Canvas with override sorting draws the clone above the scrolling list.
			Canvas canvas = diamondClone.AddComponent<Canvas> ();
			canvas.overrideSorting = true;
			canvas.sortingOrder = 5;

			// First leg: grow to 5x while moving to this scene's first child. Then fly to the
			// counter, shrink and fade. The row redraw, counter refresh, clone removal and
			// callback happen only after the fade ends.
			var targetPos = diamond.parent.InverseTransformPoint (transform.GetChild (0).position);
			diamondClone.transform.DOScale (5, 0.2f);
			diamondClone.transform.DOLocalMove (targetPos, 0.2f).OnComplete (() => {
				diamondClone.transform.DOLocalMoveX (localPos.x, 0.4f).SetDelay (0.2f).SetEase (Ease.Linear);
				diamondClone.transform.DOLocalMoveY (localPos.y, 0.4f).SetDelay (0.2f);
				diamondClone.transform.DOScale (1.5f, 0.4f).SetDelay (0.2f).OnComplete (() => {
					diamondClone.transform.DOScale (0.3f, 0.2f);
					SoundManager.instance.playClip (gemsAudio);
					diamondClone.transform.GetComponent<Image> ().DOFade (0, 0.2f).OnComplete (() => {
						achievementItem.updateUI ();
						DiamondUIDirector.updateAllObjects ();
						Destroy (diamondClone);
						if (onComplete != null) {
							onComplete ();
						}
					});
				});
			});
		}
		private void hideConnectItem(){
			itemConnectGpgs.SetActive (false);
			itemShareTT.SetActive (false);
		}

		private void setupListAchievement(){
			foreach (var item in AchievementHelper.achievementItemData) {
				Transform clone =  UnityEngine.Object.Instantiate (itemPrefab).transform;
				clone.SetParent (verticleGroup);
				clone.localScale = Vector3.one;
				// Rows are added in catalogue order, which is the display order.
				clone.GetComponent<AchievementItem> ().setData (item);
			}
		}

		public void onClickButtonShareFacebook(){
			Debug.Log ("====> AchievementScene.onClickButtonShareFacebook");
		}

		private void onSharedFacebook(){
			// The share stamp is written before the reward, so isSharedFacebook already reports
			// true while the animation runs. The share row must carry an AchievementItem for the
			// effect.
			AchievementHelper.setSharedFacebook ();
			Diamond.updateUserDiamond (20);
			Diamond.logEventCurrencyIncome ("sharing", 20);
			runEffectCollectingDiamond (itemShareFB.GetComponent<AchievementItem>(), ()=>{
				updateShareItem(itemShareFB);
			});
		}

		private void updateShareItem(GameObject item){
			Log ("update share state");
			item.GetComponentInChildren<Button> ().gameObject.SetActive (false);
			string msg = LeanLocalization.GetTranslationText ("avaiable_tomorrow", "Avaiable on tomorrow");
			item.transform.Find ("Description").GetComponent<Text> ().text = msg;
		}

		public void onClickButtonShareTwitter(){
			Debug.Log ("====> AchievementScene.onClickButtonShareTwitter");
		}

		private void downloadImageForTweet(Action<string> callback){
			// The image is saved as shareImage.png under persistentDataPath. The callback gets
			// that path on success or null on failure, after the indicator is hidden.
			GameSystem.showIndicator(true, "Please wait ...", true);
			string path = Path.Combine (Application.persistentDataPath, "shareImage.png");
			GameSystem.instance.StartCoroutine (DownloadHelper.download (Constant.shareImageURL, path, (www) => {}, (isSuccess) => {
				GameSystem.showIndicator(false, true);
				if (isSuccess) {
					Log ("Download Success");
					callback(path);
				} else {
					Debug.LogError ("Download Failed");
					callback(null);
				}
			}));
		}

		private void composeTweet(TwitterSession session, string imageUri){

			if (imageUri != null) {
				imageUri = new Uri (imageUri).AbsoluteUri;
			}
			Twitter.Compose(session, imageUri, Constant.shareTitleForTwitter + "\n" + Constant.LINK_SHARE, Constant.hashtags, (tweetId) => {
				Log ("Tweet Success, tweetId=" + tweetId);
				// Only a successful tweet grants the share reward. Failure and cancel just log.
				onSharedTwitter ();
			}, (error) => {
				Log ("Tweet Failed " + error.message);
			}, () => {
				Log ("Compose cancelled");
			});
		}

		private void onSharedTwitter(){
			AchievementHelper.setSharedTwitter ();
			Diamond.updateUserDiamond (20);
			Diamond.logEventCurrencyIncome ("sharing", 20);
			runEffectCollectingDiamond (itemShareTT.GetComponent<AchievementItem>(),()=>{
				updateShareItem(itemShareTT);
			});
		}

		public void goback(){
			SoundManager.playSoundOnClick ();
			// Songbook is shown and this scene unloaded only after the list fade completes.
			startDisappearanceEffect (() => {
				FindObjectOfType<Songbook>().startAppearanceEffect(null);
				SceneManager.UnloadSceneAsync ("TwistTheBall-PlatformJumper/Scene/Achievement");
			});
		}

		public bool onBackPress ()
		{
			// Returning true tells the back-press handler the key was consumed.
			goback ();
			return true;
		}
			
		private void OnEnable(){			
			// Registration is paired with removal in OnDestroy, so a destroyed screen stops
			// receiving back presses.
			BackPressHandler.addListener (this);
		}

		private void OnDestroy(){
			BackPressHandler.removeListener (this);
		}
	}
}
