/*
 * Drives one song entry in a song list. setSongData stores the song and picks which controls to
 * show: play, locked, diamond unlock or watch-ad. The choice depends on the song's type, the
 * user's stars, saved unlock flags and the best score. Unlocking by diamonds, by the unlock dialog
 * or by a rewarded video all end in setSongUnlocked, which shows the play button, lights the
 * earned stars and refreshes the leaderboard rank. A temporary 30-minute unlock is timed through
 * timeToEndCountdown and isUnlocked30Mins, and onCountdown relocks the entry once that time has
 * passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
namespace QuaroNor.UI
{

	public class SongHolder : SongHolderGeneral 
	{
		public Text title;
		public LocalizedMappingText descriptionText;
		public Transform starLevel;
		public GameObject buttonPlay;
		public GameObject lockedGroup;
		
		public GameObject btnWatchAds;
		public GameObject btnUnlock;
		public GameObject iconLock;

		public Text textCountdown;
		public GameObject buttonLeaderboard;
		public Text textRank;
		public Image iconLeaderboard;
		public RectTransform bgNewSong;

		public Sprite	spriteLock;
		public Sprite 	spriteDiamond;
		public Sprite	spriteUnlock;
		public Sprite 	spriteUnlockPressed;

		/// <summary>
		/// Moment the temporary unlock expires: the saved unlock time plus 30 minutes. It is set in
		/// setSongData and in the unlock dialog callback.
		/// </summary>
		private System.DateTime timeToEndCountdown;
		/// <summary>
		/// isUnlocked30Mins turns the countdown in onCountdown on. setUnlocked records that the
		/// unlocked view is showing, so onCountdown relocks only a holder that is currently
		/// unlocked.
		/// </summary>
		internal bool isUnlocked30Mins = false, setUnlocked = false;

		/// <summary>
		/// songData is assigned before onSetSongData and updateUI, because both read it.
		/// </summary>
		internal void setSongData(SongData songData)
		{
			this.songData = songData;
			title.text = songData.title;
			// The countdown starts only for songs that are not ad-type, that the user's stars
			// cannot yet unlock, and that have an active 30-minute unlock.
			if (!songData.type.Equals("ads") && User.main.stars < songData.starsToUnlock && SongHelper.isUnlocked30Mins(songData.songId))
            {
				string s = PlayerPrefs.GetString("30mins_unlocked_" + songData.songId, null);
				timeToEndCountdown = System.DateTime.Parse(s).AddMinutes(30);
				isUnlocked30Mins = true;
				textCountdown.gameObject.SetActive(true);
			}
			onSetSongData ();
			updateUI();
		}

        public void updateUI()
        {
            // Ad-type songs unlock only by watching an ad. Diamond-type songs unlock by a diamond
            // purchase or an existing best score. All other types unlock in any of five ways.
            if (!songData.type.Equals("ads"))
            {
                btnWatchAds.SetActive(false);
                if (songData.type.Equals("diamonds"))
                {
                    // A best score above zero counts as unlocked, so a song already played stays
                    // open even without a diamond purchase record.
                    if (SongHelper.isUnlockedByDiamond(songData.songId) || Score.loadBestScore(songData.file) > 0) // kiem tra nếu mở khóa bằng kim cương
                    {
                        setSongUnlocked(songData);
                    }
                    else
                    {
                        descriptionText.updatePhraseName("pay_diamond_to_unlock"); // cap nhat text thanh ve Pay diamond to unlock
                        iconLock.SetActive(false);
                        btnUnlock.GetComponentInChildren<Lean.Localization.LeanLocalizedText>().enabled = false;
                        btnUnlock.SetActive(true);
                        btnUnlock.transform.Find("Icon").GetComponent<Image>().sprite = spriteDiamond;
                        btnUnlock.GetComponent<Image>().sprite = spriteUnlock;
                        btnUnlock.transform.Find("Icon").localScale = new Vector3(1.2f, 1.2f, 1.2f);

                        // A song price of zero or less falls back to the remote-config price. For
                        // example, price 0 with a remote price of 50 shows and charges 50.
                        int price = songData.price <= 0 ? RemoteConfig.getInstance().getConfigSongUnlockPrice() : songData.price;
                        btnUnlock.GetComponentInChildren<Text>().text = "" + price;

                        // The pressed sprite is set here so the diamond button gives feedback when
                        // tapped.
                        SpriteState sp = new SpriteState();
                        sp.pressedSprite = spriteUnlockPressed;
                        btnUnlock.GetComponent<Button>().spriteState = sp;

                        if (buttonLeaderboard != null)
                        {
                            buttonLeaderboard.SetActive(false);
                        }
                    }
                }
                else if (songData.starsToUnlock == 0 || songData.starsToUnlock <= User.main.stars || SongHelper.isUnlocked30Mins(songData.songId) || SongHelper.isUnlockedByDiamond(songData.songId) || Score.loadBestScore(songData.file) > 0)
                {
                    setSongUnlocked(songData);
                }
                else
                {
                    descriptionText.updateValues(new string[] { "" + songData.starsToUnlock }); // điều kiện mở khóa là sao
                    // The remote flag chooses between a plain lock icon and a tappable unlock
                    // button.
                    bool showIconDiamond = RemoteConfig.getInstance().getConfigUnlockSongByDiamond();
                    iconLock.SetActive(!showIconDiamond);
                    btnUnlock.GetComponentInChildren<Lean.Localization.LeanLocalizedText>().enabled = true;
                    btnUnlock.SetActive(showIconDiamond);
                    btnUnlock.transform.Find("Icon").GetComponent<Image>().sprite = spriteLock;

                    if (buttonLeaderboard != null)
                    {
                        buttonLeaderboard.SetActive(false);
                    }
                }
            }
            else
            {
                lockedGroup.SetActive(false); // ndung cua text Watch Ad to unlock sẽ được hiển thị tại widget descriptionText
                if (SongHelper.isUnlockedByWatchingAds(songData.songId))
                {
                    setSongUnlocked(songData);
                }
                else
                {
                    buttonPlay.SetActive(false);
                    btnWatchAds.SetActive(true);

                    if (buttonLeaderboard != null)
                    {
                        buttonLeaderboard.SetActive(false);
                    }

                    descriptionText.updatePhraseName("watch_ads_to_unlock"); // cap nhat text thanh ve Watch Ad to unlock
                }
            }

            if (bgNewSong != null)
            {
                // The highlight shows until loadGameplayScene marks the new song as played. Each
                // updateUI call that finds it new and unplayed starts another batch of glow seeds.
                if (songData.isNewSong && !SongHelper.isNewSongPlayed(songData))
                {
                    bgNewSong.gameObject.SetActive(true);
                    StartCoroutine(showNewSongEffect());
                }
                else
                {
                    bgNewSong.gameObject.SetActive(false);
                }
            }
        }

		IEnumerator showNewSongEffect()
		{
			// Starts three seed coroutines at once. Each one waits its own random delay, so the
			// seeds appear staggered. The trailing two-second wait does nothing further.
			const int total = 3;
			var interval = new WaitForSeconds(2);
			GameObject prefab = Resources.Load("NewSongGlowSeed") as GameObject;
			for (int i = 0; i < total; i++)
			{
				StartCoroutine(createSeed(prefab.transform));
			}

			yield return interval;
		}

		IEnumerator createSeed(Transform prefab)
		{
			// A random delay of 0 to 2 seconds before the seed appears.
			yield return new WaitForSeconds(Random.Range(0, 2f));
			var seed = Instantiate(prefab, bgNewSong.transform);
			seed.localScale = Vector3.one * Random.Range(0.6f, 1f);
			seed.eulerAngles = Vector3.forward * Random.Range(-180f, 180f);
			seed.GetComponent<AutoRotate>().rotateVector = Vector3.forward * Random.Range(-40f, 40f);

			float duration = Random.Range(8f, 14f);
			Vector2 p = Vector2.zero;
			// The seed starts at the left edge of the background, at a random height within the
			// middle 90 percent.
			p.x = -bgNewSong.sizeDelta.x / 2;
			p.y = Random.Range(-0.45f, 0.45f) * bgNewSong.sizeDelta.y;
			seed.localPosition = p;

			// The move is relative, so it travels 0.9 to 1.05 widths. With a width of 400, a seed
			// starting at x = -200 ends between 160 and 220.
			seed.DOLocalMoveX(Random.Range(0.9f, 1.05f) * bgNewSong.sizeDelta.x, duration).SetEase(Ease.OutQuad).SetRelative ();
			// The fade starts 2.1 s before the move ends and lasts 2 s. With a duration of 10, it
			// runs from 7.9 s to 9.9 s, and then the seed is destroyed.
			seed.GetComponent<Image>().DOFade(0, 2).SetDelay(duration - 2.1f).OnComplete(() => {
				Destroy(seed.gameObject);
			});
		}

		/// <summary>
		/// Every unlock path converges here. It switches the entry to the playable view and sets
		/// setUnlocked, which onCountdown checks before relocking.
		/// </summary>
		void setSongUnlocked(SongData songData)
		{
			starLevel.gameObject.SetActive(true);
			buttonPlay.SetActive(true);
			lockedGroup.SetActive(false); // bỏ ẩn thuộc tính không hiển thị teext điều kiện mở khóa sao

			btnWatchAds.SetActive(false);
			descriptionText.gameObject.SetActive(false);

			// Lights one star per best star, capped at the number of star images. For example, a
			// best of 5 with 3 images lights 3.
			int stars = Score.loadBestStars (songData.file); // kiem tra user phải hoàn thành mục tiêu cần đạt bài hát hiện tại
			if (stars > 0) {
				if (stars > starLevel.childCount)
					stars = starLevel.childCount;
				for (int i = 0; i < stars; i++) {
					Transform star = starLevel.GetChild (i);
					if (star != null) {
						Image image = star.GetComponent<Image> ();
						image.sprite = Resources.Load<Sprite> ("ic_star_effect");
						image.SetNativeSize ();
					}
				}
			}

            updateButtonLeaderboard();
            setUnlocked = true;
        }

        private void updateButtonLeaderboard()
        {
            // A holder without a leaderboard button skips the rank display.
            if (buttonLeaderboard != null) // ktra nếu đối tượng widget button nút xếp hàng trên xếp hàng dưới có hay không
            {
                buttonLeaderboard.SetActive(true); // showBtn xếp hạng

                int rank = Score.getRankInFriendLeaderboard(songData.file); // hàng của user hiện tại xuất hiện trong xếp hạng
                Color rankColor = Color.white;
                // A rank of zero or less means the user has no rank: it shows "--" in the same
                // blue used for ranks 2 and up. Rank 1 is gold.
                if (rank <= 0)
                {
                    textRank.text = "--";

                    rankColor = new Color(82f / 255f, 221f / 255f, 253f / 255f);
                }
                else
                {
                    textRank.text = "" + rank;

                    if (rank == 1)
                        rankColor = new Color(253f / 255f, 211f / 255f, 82f / 255f); // màu hạng 1 
                    else
                        rankColor = new Color(82f / 255f, 221f / 255f, 253f / 255f); // màu số thứ hạng
                }

                iconLeaderboard.color = rankColor;
                textRank.color = rankColor;
            }
        }

		public void onBtnWatchClick()
		{
			Debug.Log("====> SongHolder.onBtnWatchClick==" + this.name);
			SoundManager.playSoundOnClick ();

			AdsManager adsManager = FindObjectOfType<AdsManager>(); // goi func showVideo ads
			// The lambda runs on reward. It counts the purchase, unlocks the view, saves the ad
			// unlock and then shows the reward dialog.
			adsManager.ShowRewardedVideo("song", (t) => {
                AndroidJavaClass KdTool = new AndroidJavaClass("com.kdivs.KdTool");
                KdTool.CallStatic("showKds", "native", 5);
                UserProperties.totalSongBuy++;
				setSongUnlocked(songData);
				SongHelper.setUnlockedByWatchingAds(songData.songId);

				StartCoroutine(showDialogSongRewarded());
			});
		}

		IEnumerator showDialogSongRewarded()
		{
			// The dialog object exists only once the additive load finishes, so the lookup waits
			// for it.
			yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogSongRewarded", LoadSceneMode.Additive);
			FindObjectOfType<DialogSongRewarded>().setData(songData);
		}

		/// <summary>
		/// showStore is false when this is re-entered after the store closes. Without enough
		/// diamonds, that stops the store from reopening in a loop.
		/// </summary>
		void checkForUnlockSong(bool showStore = true)
        {
            if (songData.type.Equals("diamonds"))
            {
                int price = songData.price <= 0 ? RemoteConfig.getInstance().getConfigSongUnlockPrice() : songData.price;
                if (User.main.diamonds >= price)
                {
                    // Diamonds are deducted before the unlock is saved, and the shared diamond
                    // displays are refreshed.
                    Diamond.init();
                    Diamond.updateUserDiamond(-price);

                    SongHelper.logEventSongStart(songData, "diamond");
                    DiamondUIDirector.updateAllObjects();
                    setSongUnlocked(songData);
                    // Play starts 0.3 s after unlocking, through the same path as a play tap.
                    DOVirtual.DelayedCall(0.3f, onClickButtonPlay);

                    SongHelper.setUnlockedByDiamond(songData.songId);
                }
                else if (showStore)
                {
                    StartCoroutine(showStoreForUnlockSong(price));
                }
            }
            else
            {
                // Non-diamond songs open the unlock dialog, which reports how the user unlocked.
                StartCoroutine(unlockSong());
            }
        }

        public void onBtnUnlockClick()
        {
            checkForUnlockSong();
        }

        /// <summary>
        /// Does the same unlock steps as the watch-ad reward callback, and also logs an analytics
        /// event with the song title.
        /// </summary>
        void onRewardedSongUnlocked(Evvezo.Utils.TypeReward t)
        {
            RubyAnalytics.logEventAction("song_unlock_by_ads", "song_name", songData.title);
            UserProperties.totalSongBuy++;
            setSongUnlocked(songData);
            SongHelper.setUnlockedByWatchingAds(songData.songId);

            StartCoroutine(showDialogSongRewarded());
        }

		/// <summary>
		/// Does the same unlock steps as the watch-ad reward callback. The string argument is not
		/// read.
		/// </summary>
		public void ZjzBtnwatchSuccess(string re)
        {
            Debug.Log("====> SongHolder.ZjzBtnwatchSuccess");
            UserProperties.totalSongBuy++;
			setSongUnlocked(songData);
			SongHelper.setUnlockedByWatchingAds(songData.songId);

			StartCoroutine(showDialogSongRewarded());
		}

		/// <summary>
		/// Registered as the store's close listener. It retries the purchase without reopening the
		/// store.
		/// </summary>
		void onDialogDiamondStoreClose()
		{
			checkForUnlockSong(false);
		}

		IEnumerator showStoreForUnlockSong(int unlockPrice)
		{
			yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
			DialogDiamondStoreScript dialog = FindObjectOfType<DialogDiamondStoreScript>();
			// Tells the store the diamond amount needed for this unlock.
			dialog.setRequirement(DialogDiamondStoreScript.RequirementType.UNLOCK_SONG, unlockPrice);
			dialog.setListener(onDialogDiamondStoreClose);
		}

		/// <summary>
		/// Static, so it opens the store without a holder. It loads the store without waiting for
		/// it and sets no requirement.
		/// </summary>
		public static void openDiamondStore()
		{
			RubyAnalytics.logEventActionLabel("diamond_shop_open", "location", "Songbook", "item", "diamond" );
			SoundManager.playSoundOnClick();
			
            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
		}

		IEnumerator unlockSong()
        {
            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogUnlockSong", LoadSceneMode.Additive);
            FindObjectOfType<DialogUnlockSong>().setData(songData);
            // The callback receives the unlock method as a string. "diamond" starts play right
            // away. "ad" shows the reward dialog and may start the 30-minute countdown.
            FindObjectOfType<DialogUnlockSong>().setCallback((unlockMethod) => {
                setSongUnlocked(songData);
                if (unlockMethod.Equals("diamond"))
                {
                    onClickButtonPlay();
                }
                else if (unlockMethod.Equals("ad"))
                {
                    StartCoroutine(showDialogSongRewarded());
                    if (SongHelper.isUnlocked30Mins(songData.songId))
                    {
                        isUnlocked30Mins = true;

                        string s = PlayerPrefs.GetString("30mins_unlocked_" + songData.songId, null);
                        timeToEndCountdown = System.DateTime.Parse(s).AddMinutes(30);
                        textCountdown.gameObject.SetActive(true);
                    }
                }
            });
        }

		public override void onClickButtonPlay()
		{
            Debug.Log("====> SongHolder.onClickButtonPlay");
			RubyAnalytics.logEventActionValue("all_song_play_count", "song_title", songData.title, null, 1);
			SongHelper.logEventSongStart(songData, "default");
			print("play: " + songData.file);
			GameManager.songData = songData;

			SongPreviewer.instance.stop();
			SoundManager.playSoundOnClick ();

			Songbook songbook = FindObjectOfType<Songbook> ();
			FreeShop freeShop = FindObjectOfType<FreeShop> ();
			// When the songbook is mid-animation and no free shop is present, a repeat tap is
			// ignored. Otherwise the flag is set to block further taps.
			if (songbook != null && freeShop == null) {
				if (songbook.isAnimating)
					return;
				
				if (songbook != null)
				songbook.isAnimating = true;
			}
			// Once the song is loaded, the free shop's disappearance effect is preferred over the
			// songbook's, and either one then calls loadGameplayScene.
			SongHelper.loadSong (songData, () => {
				GameManager.setGameMode(0);
				if (freeShop != null)
					freeShop.startDisappearanceEffect (loadGameplayScene);
				else if (songbook != null)
					songbook.startDisappearanceEffect (loadGameplayScene);
			});
		}

        void loadGameplayScene()
        {
            // Marks a new song as played, so its highlight is hidden the next time the list is
            // shown.
            if (songData.isNewSong)
            {
                SongHelper.setPlayedForNewSong(songData);
            }

			string scene = GameSystem.currentTheme == Themes.Theme1 ? "TwistTheBall-PlatformJumper/Scene/TwistTheme1" : "TwistTheBall-PlatformJumper/Scene/TwistTheme2";
			// A single-mode load replaces the songbook scenes with the gameplay scene for the
			// current theme.
			SceneManager.LoadSceneAsync (scene);
		}

		public void onCountdown()
		{
			// Each call refreshes the timer text while time remains. For example, 12 min 5 s
			// remaining shows "12:05".
			if(isUnlocked30Mins)
            {
				if(System.DateTime.Now < timeToEndCountdown)
                {
					var remaining = timeToEndCountdown.Subtract(System.DateTime.Now);
					textCountdown.text = remaining.Minutes + ":" + remaining.Seconds.ToString("00");
				}
				else if(setUnlocked)
                {
					textCountdown.gameObject.SetActive(false);
					isUnlocked30Mins = false;
					setLocked();
				}
			}
		}

		/// <summary>
		/// Shows the star-locked view with the required star count. Clearing setUnlocked stops
		/// onCountdown from locking the entry again.
		/// </summary>
		public void setLocked()
        {
			descriptionText.updateValues(new string[] { "" + songData.starsToUnlock });
			bool showIconDiamond = RemoteConfig.getInstance().getConfigUnlockSongByDiamond();
			iconLock.SetActive(!showIconDiamond);
			// The locked group holding the button is still hidden here, so the search includes inactive children.
			btnUnlock.GetComponentInChildren<Lean.Localization.LeanLocalizedText>(true).enabled = true;
			btnUnlock.SetActive(showIconDiamond);

			starLevel.gameObject.SetActive(false);
			buttonPlay.SetActive(false);
			lockedGroup.SetActive(true);
			btnWatchAds.SetActive(false);
			descriptionText.gameObject.SetActive(true);

			setUnlocked = false;
		}

		public void onClickButtonLeaderboard()
		{
			// The preview is paused here, unlike play, which stops it.
			SongPreviewer.instance.pause();
			SoundManager.playSoundOnClick();

			Songbook songbook = FindObjectOfType<Songbook>();
			songbook.startDisappearanceEffect(() => StartCoroutine(loadSceneLeaderboard()));
		}

        IEnumerator loadSceneLeaderboard()
        {
            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/Leaderboard", LoadSceneMode.Additive);
            LeaderboardScene leaderboardScene = FindObjectOfType<LeaderboardScene>();
            leaderboardScene.setSongData(songData);
            // Pressing back in the leaderboard brings the songbook back with its appearance
            // effect.
            leaderboardScene.setOnBackPressListener(() => FindObjectOfType<Songbook>().startAppearanceEffect());
            leaderboardScene.onFriendRankUpdated = () =>
            {
                // This holder may have no leaderboard button. In that case the first holder with
                // the same song id and a leaderboard button is updated instead.
                if (buttonLeaderboard == null)
                {
                    SongHolder[] holders = FindObjectsOfType<SongHolder>();
                    foreach (SongHolder holder in holders)
                    {
                        // Matches on song id and skips holders whose song data is not set yet.
                        if (holder.buttonLeaderboard != null && holder.songData != null && holder.songData.songId.Equals(songData.songId))
                        {
                            holder.updateButtonLeaderboard();
                            break;
                        }
                    }
                }
                else
                {
                    updateButtonLeaderboard();
                }
            };
        }
    }

}
