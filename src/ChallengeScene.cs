/*
 * Drives the challenge screen, which shows the three challenge songs, the player's rank and total
 * score, and the reward tiers. All state lives in the static challengeData, which other scenes and
 * the static helpers also read. Start loads it (from a cache if it was not set), then updateUI
 * branches into a current-challenge layout or a finished-challenge layout with a claim button.
 * Login, countdown events and leaderboard events each refresh challengeData and rerun updateUI.
 * Navigation hides this scene with startDisappearanceEffect and then loads the next scene, mostly
 * additively.
 */
using DG.Tweening;
using Lean.Localization;
using QuaroNor;
using QuaroNor.Parse;
using QuaroNor.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TapBattle;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChallengeScene : MonoBehaviour, BackPressListener, EventListener<ChallengeEndingEvent>, EventListener<GameEvent>
{
	/// <summary>
	/// Shared by every method here and by the static helpers; Start fills it from a cache when it
	/// is still null on entry.
	/// </summary>
	public static ChallengeData challengeData;
	public Text sceneTitle;
	public Text remainingLabel;
	public Text remainingValue;
	public ChallengeSongItem itemSongUnfinished1;
	public ChallengeSongItem itemSongUnfinished2;
	public ChallengeSongItem itemSongUnfinished3;
	public ChallengeSongItem itemSongFinished1;
	public ChallengeSongItem itemSongFinished2;
	public ChallengeSongItem itemSongFinished3;
	public ChallengeRewardUI challengeRewardUI;
	public RewardClaimUI rewardClaimUI;
	public Text textRank;
	public Text textTotalScores;
	public StartupAnimController startupAnimController;
	public Transform diamondAnimLayer;
    internal Action callbackOnLoggedIn;
	/// <summary>
	/// Tier chosen by calculateRewardIndex; read by the reward glow, the claim panel and the claim
	/// flow.
	/// </summary>
	private int rewardIndex;

    void Log(object msg)
    {
        Utils.Log("ChallengeScene", msg);
    }

    /// <summary>
    /// Matches songId against the three challenge slots and returns that slot's score from
    /// myRecord. Returns 0 when there is no record or the id matches none of the slots.
    /// </summary>
    public static int getSongScore(string songId)
	{
		if (ChallengeScene.challengeData.myRecord == null)
		{
			return 0;
		}
		int result = 0;
		if (songId.Equals(ChallengeScene.challengeData.song1.songId))
		{
			result = ChallengeScene.challengeData.myRecord.score1;
		}
		else if (songId.Equals(ChallengeScene.challengeData.song2.songId))
		{
			result = ChallengeScene.challengeData.myRecord.score2;
		}
		else if (songId.Equals(ChallengeScene.challengeData.song3.songId))
		{
			result = ChallengeScene.challengeData.myRecord.score3;
		}
		return result;
	}

	/// <summary>
	/// The first song always passes. The second needs completion of at least 1, the third at least
	/// 12. An id matching none of the three also returns true.
	/// </summary>
	public static bool isPlayedPrevSong(string songId)
	{
		if (songId.Equals(ChallengeScene.challengeData.song1.songId))
		{
			return true;
		}
		if (songId.Equals(ChallengeScene.challengeData.song2.songId))
		{
			return ChallengeScene.challengeData.completion >= 1;
		}
		return !songId.Equals(ChallengeScene.challengeData.song3.songId) || ChallengeScene.challengeData.completion >= 12;
	}

	private void Start()
    {
        GameSystem.currentScene = "ChallengeScene";

        // Fallback order: cached current challenge first, then the cached old challenge, then the
        // main user is initialised.
        if (ChallengeScene.challengeData == null)
		{
            Debug.LogError("Error: start scene challenge: challengeData == null (skip for testing)");
			ChallengeScene.challengeData = ChallengeHelper.getCachedChallengeData();
            if (ChallengeScene.challengeData == null) {
                ChallengeScene.challengeData = ChallengeHelper.getCachedOldChallengeData();
            }
			User.initializeMainUser();
		}
		this.updateUI();
		this.startAppearanceEffect();
	}

	public void updateUI()
	{
        // The unfinished and finished song items are mutually exclusive, so exactly one set of
        // three is visible.
        this.itemSongUnfinished1.gameObject.SetActive(ChallengeScene.challengeData.isCurrent);
        this.itemSongUnfinished2.gameObject.SetActive(ChallengeScene.challengeData.isCurrent);
        this.itemSongUnfinished3.gameObject.SetActive(ChallengeScene.challengeData.isCurrent);
        this.itemSongFinished1.gameObject.SetActive(!ChallengeScene.challengeData.isCurrent);
        this.itemSongFinished2.gameObject.SetActive(!ChallengeScene.challengeData.isCurrent);
        this.itemSongFinished3.gameObject.SetActive(!ChallengeScene.challengeData.isCurrent);
        if (ChallengeScene.challengeData.myRecord != null) {
			int rank = this.getMyRank(1);
			// A rank over 100 shows as "100+". A rank of -1 (no records list) first shows as "-1"
			// and is then replaced by "--".
			this.textRank.text = ((rank <= 100) ? rank.ToString() : "100+");
			if (rank == -1)
			{
				this.textRank.text = "--";
			}
			this.textTotalScores.text = (ChallengeScene.challengeData.myRecord.score1 + ChallengeScene.challengeData.myRecord.score2 + ChallengeScene.challengeData.myRecord.score3).ToString();

            // save the user's current rank locally and use it to send notification when the user's rank decreases
            if (ChallengeHelper.getCurrentRank(ChallengeScene.challengeData.challengeId) != rank)
            {
                ChallengeHelper.setCurrentRank(rank, ChallengeScene.challengeData.challengeId);
            }
		}
		else
		{
			this.textRank.text = "--";
			this.textTotalScores.text = "0";
		}
        // The layout is drawn from the current data first. If the cache is stale, the fetch later
        // redraws only the new-challenge section; rank and total score keep their earlier values.
        if (ChallengeScene.challengeData.isCurrent) {
            this.updateUINewChallenge();

            // refresh new challenge data
            if (!ChallengeHelper.isChallengeCacheValid()) {
                ParseClient.getChallengeData(delegate (ChallengeData data) {
                    if (data != null) {
                        ChallengeScene.challengeData = data;
                        this.updateUINewChallenge();
                    }
                });
            }
		}
		else
		{
            this.updateUIOldChallenge();
		}
    }

    private void updateUINewChallenge()
    {
        this.remainingLabel.GetComponent<LeanLocalizedText>().PhraseName = "challenge_remaining_label";
        this.remainingValue.GetComponent<ChallengeCountDown>().startCountDown();
        this.itemSongUnfinished1.setSongData(new SongData(ChallengeScene.challengeData.song1), true);
        this.itemSongUnfinished2.setSongData(new SongData(ChallengeScene.challengeData.song2), true);
        this.itemSongUnfinished3.setSongData(new SongData(ChallengeScene.challengeData.song3), true);
        this.rewardClaimUI.gameObject.SetActive(false);
        this.challengeRewardUI.gameObject.SetActive(true);
        this.challengeRewardUI.setRewardData(ChallengeScene.challengeData.rewards);
        if (ChallengeScene.challengeData.myRecord != null)
        {
            this.calculateRewardIndex();
            // The glow is delayed 0.1s and its delayed call is created with the last argument
            // true, so the reward row is set up before a tier is highlighted.
            DOVirtual.DelayedCall(0.1f, delegate
            {
                this.challengeRewardUI.glowRewardItem(this.rewardIndex);
            }, true);
        }
        // The PlayerPrefs flag makes the reward hint play only once per install. It shows at 0.5s
        // and hides 2.3s after that call completes.
        if (PlayerPrefs.GetInt("challenge_reward_hint", 0) == 0) {
            PlayerPrefs.SetInt("challenge_reward_hint", 1);
            DOVirtual.DelayedCall(0.5f, new TweenCallback(this.challengeRewardUI.animShow), true).OnComplete(delegate()
            {
                DOVirtual.DelayedCall(2.3f, new TweenCallback(this.challengeRewardUI.animHide), true);
            });
        }
    }

    private void updateUIOldChallenge() {
        this.remainingLabel.GetComponent<LeanLocalizedText>().PhraseName = "challenge_finished_at";
        this.remainingValue.GetComponent<ChallengeCountDown>().stopCountDown();
        // With the countdown stopped, the label shows the stored end time as plain text instead.
        this.remainingValue.text = ChallengeScene.challengeData.endTimeString;
        this.itemSongFinished1.setSongData(new SongData(ChallengeScene.challengeData.song1), false);
        this.itemSongFinished2.setSongData(new SongData(ChallengeScene.challengeData.song2), false);
        this.itemSongFinished3.setSongData(new SongData(ChallengeScene.challengeData.song3), false);
        this.rewardClaimUI.gameObject.SetActive(true);
        this.challengeRewardUI.gameObject.SetActive(false);

        this.calculateRewardIndex();
        this.rewardClaimUI.setRewardData(this.rewardIndex, ChallengeScene.challengeData.rewards);
    }

    /// <summary>
    /// Starts at the last tier and walks downward to find the highest index whose range is at or
    /// below the rank. For example, with ranges [1, 4, 11] and rank 5, i=2 fails (5 &lt; 11), i=1
    /// matches, so rewardIndex is 1. If no tier matches, the last index stays.
    /// </summary>
    private void calculateRewardIndex()
	{
		this.rewardIndex = ChallengeScene.challengeData.rewards.Count - 1;
		int rank = this.getMyRank(1);
		for (int i = ChallengeScene.challengeData.rewards.Count - 1; i >= 0; i--)
		{
			if (rank >= ChallengeScene.challengeData.rewards[i].range)
			{
				this.rewardIndex = i;
				break;
			}
		}
		MonoBehaviour.print("rewardIndex = " + this.rewardIndex);
	}

	/// <summary>
	/// Returns -1 when there is no records list. Otherwise the default is Count+1, meaning not
	/// listed; with 3 records and the user absent, that gives 4. If the user appears more than
	/// once, the last match wins.
	/// </summary>
	private int getMyRank(int defaultRank = 1)
	{
		if (ChallengeScene.challengeData.records == null)
		{
			return -1;
		}
		// Only a defaultRank of -1 changes the not-found result; callers here pass 1.
		int rank = (defaultRank == -1) ? -1 : (ChallengeScene.challengeData.records.Count + 1);
		for (int i = 0; i < ChallengeScene.challengeData.records.Count; i++)
		{
			ChallengeRecord challengeRecord = ChallengeScene.challengeData.records[i];
			if (challengeRecord.user.objectId.Equals(User.main.id))
			{
				rank = i + 1;
			}
		}
		MonoBehaviour.print("rank = " + rank);
		return rank;
	}

	public void onClickButtonClaim()
	{
		MonoBehaviour.print("clickButtonClaim");
		RubyAnalytics.logEventCount("claim_challenge_reward");
		// The reward is captured before the network call, because updateUI inside the callback
		// replaces challengeData and rewardIndex.
		ChallengeReward reward = ChallengeScene.challengeData.rewards[this.rewardIndex];
		GameSystem.showIndicator(true, string.Empty, true);
		ParseClient.setClaimedToRecord(ChallengeScene.challengeData.challengeId, delegate (ChallengeData newChallengeData)
		{
			GameSystem.showIndicator(false, true);
            if (newChallengeData != null) {
                // The server says the reward was already claimed, so no diamonds are granted. The
                // old data is still marked claimed and cached below.
                if (newChallengeData.isClaimedOldRecord) {
                    DialogUtil.showDialogConfirm("Error", "You've already claimed this reward", "OK");
                } else {
                    base.StartCoroutine(this.showDialogDiamondRewarded(reward));
                }
                // The old challenge is marked claimed and cached before challengeData is replaced
                // by the response.
                ChallengeScene.challengeData.isClaimed = true;
                ChallengeHelper.cacheOldChallengeData(ChallengeScene.challengeData);

                ChallengeScene.challengeData = newChallengeData;
                this.updateUI();

                // animate challenge reward item
                challengeRewardUI.GetComponent<StartupBaseAnim>().show(null);
			}
			else
			{
				DialogUtil.showDialogConfirm(LeanLocalization.GetTranslationText("error", null), LeanLocalization.GetTranslationText("network_error_msg", null), LeanLocalization.GetTranslationText("ok", null));
			}
		});
    }

    private IEnumerator showDialogDiamondRewarded(ChallengeReward reward)
    {
        // The claim's updateUI may recompute rewardIndex for the new challenge before the dialog
        // closes, so the tier is kept here.
        int rewardIndex = this.rewardIndex;
        int numDiamonds = 0;
        string title = string.Empty;
        if (rewardIndex == 0) {
            numDiamonds = UnityEngine.Random.Range(35, 51)*10; // platinum box
            title = "Platinum Box";
        } else if (rewardIndex == 1) {
            numDiamonds = UnityEngine.Random.Range(20, 31)*10; // gold box
            title = "Golden Box";
        } else if (rewardIndex == 2) {
            numDiamonds = UnityEngine.Random.Range(10, 16)*10; // silver box
            title = "Silver Box";
        } else {
            numDiamonds = reward.diamond; // normal diamonds
            title = LeanLocalization.GetTranslationText("you_got_reward", "You got {0} diamonds as reward");
            Debug.Log("====> ChallengeScene.showDialogDiamondRewarded钻石不足的提示==" + title);
            title = string.Format(title, reward.diamond);
        }
        // Diamonds are credited and displays refreshed before the dialog scene loads, so the
        // balance updates even if the dialog is never shown.
        Diamond.updateUserDiamond(numDiamonds);
        Diamond.logEventCurrencyIncome("challenge", numDiamonds);
        DiamondUIDirector.updateAllObjects();

        yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogDiamondRewarded2", LoadSceneMode.Additive);
        // The dialog component can be looked up only after the additive load has finished, which
        // is why this follows the yield.
        DialogDiamondRewarded2 dlg = UnityEngine.Object.FindObjectOfType<DialogDiamondRewarded2>();
        dlg.setDiamondAmount(numDiamonds);
        dlg.setTitle(title);
        dlg.onClosed = delegate ()
        {
            // Closing the diamond dialog chains into the spinner, but only for the three box
            // tiers.
            if (rewardIndex < 3) {
                StartCoroutine(showDialogGiftboxRewarded(rewardIndex));
            }
        };
    }

    private IEnumerator showDialogGiftboxRewarded(int rewardIndex)
    {
        yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/RewardSpinner", LoadSceneMode.Additive);
        DialogSpinner dlg = UnityEngine.Object.FindObjectOfType<DialogSpinner>();
        dlg.setData(rewardIndex);
    }

	public void onClickButtonBack()
	{
		SongPreviewer.instance.stop();
		SoundManager.playSoundOnClick();
		this.startDisappearanceEffect(delegate()
		{
            // If the Songbook scene is still loaded underneath, it is revealed and this scene is
            // unloaded. Otherwise Songbook is loaded in single mode, which replaces the current
            // scenes.
            Songbook songbookScene = UnityEngine.Object.FindObjectOfType<Songbook>();
            if (songbookScene != null) {
                songbookScene.startAppearanceEffect(null);
                SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/ChallengeScene");
            } else {
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/Songbook");
            }
        });
    }

	public void onClickButtonLeaderboard()
	{
		RubyAnalytics.logEventCount("view_challenge_leaderboard");
		SongPreviewer.instance.stop();
		SoundManager.playSoundOnClick();
		this.startDisappearanceEffect(delegate
        {
            StartCoroutine(loadLeaderboardScene());
        });
    }

    /// <summary>
    /// Static, but it is started through this instance's StartCoroutine. It passes the shared
    /// records list to the leaderboard once that scene has loaded.
    /// </summary>
    private static IEnumerator loadLeaderboardScene()
    {
        yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/ChallengeLeaderboard", LoadSceneMode.Additive);
        ChallengeLeaderboardScene scene = UnityEngine.Object.FindObjectOfType<ChallengeLeaderboardScene>();
        scene.setRecordData(ChallengeScene.challengeData.records);
    }

    public void onClickButtonBuyMoreDiamond()
    {
        // Skips opening the store when a store dialog already exists, so repeated taps do not
        // stack copies.
        if (UnityEngine.Object.FindObjectOfType<DialogDiamondStoreScript>() == null) {
            RubyAnalytics.logEventActionLabel("diamond_shop_open", "location", "Challenge", "item", "diamond");
            SoundManager.playSoundOnClick();
            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
        }
    }

    public void showGiftboxDetails(int index)
    {
        MonoBehaviour.print("show details: " + index);
        SoundManager.playSoundOnClick();
        // The analytics name uses a 1-based box number, so index 0 logs giftbox_1.
        RubyAnalytics.logEventCount("view_challenge_giftbox_" + (index + 1));
        this.startDisappearanceEffect(delegate() {
            StartCoroutine(loadGiftBoxDetailScene(index));
        });
    }

    private static IEnumerator loadGiftBoxDetailScene(int index)
    {
        yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/GiftBoxDetailScene", LoadSceneMode.Additive);
        GiftBoxDetailScene scene = UnityEngine.Object.FindObjectOfType<GiftBoxDetailScene>();
        scene.setData(index);
    }

    internal void startAppearanceEffect()
    {
        // Logs the record count, or "null" when there is no records list, and then plays the entry
        // animation.
        MonoBehaviour.print("show challenge scene: challenge record count = " + ((ChallengeScene.challengeData.records == null) ? "null" : ChallengeScene.challengeData.records.Count.ToString()));
        this.startupAnimController.doAppear(null);
    }

    /// <summary>
    /// onComplete is where callers do their scene switching, so it runs only after the exit
    /// animation finishes.
    /// </summary>
    internal void startDisappearanceEffect(TweenCallback onComplete)
    {
        this.startupAnimController.doDisappear(onComplete);
    }

    private void OnEnable()
	{
        // Every subscription here is undone in OnDisable, so a disabled scene receives no login,
        // back-press or event callbacks.
        AuthListener.onLoggedIn += onLoggedIn;
        BackPressHandler.addListener(this);
		EventRegister.StartEventListener<ChallengeEndingEvent>(this);
		EventRegister.StartEventListener<GameEvent>(this);
	}

	private void OnDisable()
    {
        AuthListener.onLoggedIn -= onLoggedIn;
        BackPressHandler.removeListener(this);
		EventRegister.StopEventListener<ChallengeEndingEvent>(this);
		EventRegister.StopEventListener<GameEvent>(this);
    }

    private void onLoggedIn()
    {
        GameSystem.showIndicator(true, "Getting data...", true);
        ParseClient.getChallengeDataOldBeforeNew(delegate (ChallengeData data)
        {
            GameSystem.showIndicator(false, true);
            if (data != null)
            {
                // For a current challenge the previously held records list is put back onto the
                // fetched data, so the leaderboard is kept across the login refresh.
                List<ChallengeRecord> records = ChallengeScene.challengeData.records;
                ChallengeScene.challengeData = data;
                if (data.isCurrent)
                {
                    ChallengeScene.challengeData.records = records;
                    updateUI();

                    // update reward tooltip after logged in
                    if (ChallengeScene.challengeData.myRecord == null && callbackOnLoggedIn != null)
                    {
                        callbackOnLoggedIn();
                        callbackOnLoggedIn = null;
                    }
                }
                else
                {
                    updateUI();
                }
                
            }
        });
    }

    /// <summary>
    /// Back presses go through the same path as the back button, and it returns true.
    /// </summary>
    public bool onBackPress()
	{
		this.onClickButtonBack();
		return true;
	}

	public void OnEvent(ChallengeEndingEvent newEvent)
	{
		MonoBehaviour.print("onevent: challenge ending event: " + newEvent.eventType);
		// Remain5 only relabels the countdown, Remain2 disables the song buttons, and Ended
		// refetches data and redraws the screen.
		if (newEvent.eventType == ChallengeEndingEventType.Remain5)
		{
			this.remainingLabel.GetComponent<LeanLocalizedText>().PhraseName = "challenge_ended_soon";
		}
		else if (newEvent.eventType == ChallengeEndingEventType.Remain2)
		{
			this.itemSongUnfinished1.disableButtons();
			this.itemSongUnfinished2.disableButtons();
			this.itemSongUnfinished3.disableButtons();
		}
		else if (newEvent.eventType == ChallengeEndingEventType.Ended)
		{
			GameSystem.showIndicator(true, true);
			ParseClient.getChallengeDataOldBeforeNew(delegate (ChallengeData data)
			{
				GameSystem.showIndicator(false, true);
				if (data != null)
				{
					ChallengeScene.challengeData = data;
					this.updateUI();
				}
			});
		}
	}

	public void OnEvent(GameEvent newEvent)
	{
		// Events with any other name are ignored.
		if (newEvent.EventName.Equals("ChallengeLeaderboardUpdated"))
		{
			this.updateUI();
		}
	}
}
