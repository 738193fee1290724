/*
 * Runs the daily reward popup, a six-day cycle of diamond rewards kept in PlayerPrefs as three
 * values: the next day's index, the date of the last claim, and the day whose video claim was
 * used. Start works out which day to show, ticks the earlier days and sets up the buttons. A claim
 * saves the diamonds and the date, then fades the popup out while the reward card flies to the
 * diamond counter on a holder that outlives this scene. hasDailyReward decides whether a claim is
 * due and resets a broken streak, and most methods ask it. A video claim returns through a named
 * callback and doubles or repeats the day's reward.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using QuaroNor.TwistTheBall;
using Lean.Localization;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Evvezo.Utils;

namespace QuaroNor.UI
{
    public class DailyRewardScene : MonoBehaviour, BackPressListener
    {
        /// <summary>
        /// Holds the last claim date, packed by DateTimeHelper.dateToNumber; 0 or no value means
        /// the user has never claimed.
        /// </summary>
        private const string PREFS_CLAIM_DAILY = "prefs_claim_daily";
        /// <summary>
        /// Index, 0 to 5, of the next day to claim. saveTheReward moves it forward, and
        /// hasDailyReward clears it when the streak breaks.
        /// </summary>
        private const string PREFS_LAST_DAILY_REWARD = "prefs_last_daily_reward";
        /// <summary>
        /// Index of the day whose video claim was used; -1 when none is recorded.
        /// </summary>
        private const string PREFS_LAST_DAILY_REWARD_WATCH_VIDEO = "PREFS_LAST_DAILY_REWARD_WATCH_VIDEO";

        public GameObject prefabTickIcon;
        public Sprite glowBg;
        public Transform transformRewardItems;
        public GameObject btnClaim;
        public GameObject btnWatch;
        public Text txtDes;
        /// <summary>
        /// The claim button's position with x set to 0, used to center the button when the watch
        /// button is hidden.
        /// </summary>
        Vector3 posCenter;

        public AudioClip audioOnOpenPopup;
        public AudioClip audioOnClaimReward;
        public AudioClip audioOnCollectDiamond;

        /// <summary>
        /// Called once the popup has closed: from the end of the claim animation, or from fadeOut
        /// when nothing was claimed.
        /// </summary>
        internal Action onDismiss;
        /// <summary>
        /// Start reads this list by child position, so transformRewardItems must not have more than
        /// six children.
        /// </summary>
        List<Reward> rewards = new List<Reward>()
        {
            new Reward(Reward.TYPE_DIAMOND, 10), new Reward(Reward.TYPE_DIAMOND, 20), new Reward(Reward.TYPE_DIAMOND, 30),
            new Reward(Reward.TYPE_DIAMOND, 40), new Reward(Reward.TYPE_DIAMOND, 50), new Reward(Reward.TYPE_DIAMOND, 100)
        };
        Transform rewardItem;
        /// <summary>
        /// Set by the first claimReward call, so later calls and the back key do nothing more.
        /// </summary>
        bool claimed;
        float animTime = 0.4f;
        /// <summary>
        /// The day shown and claimed in this popup. Start sets it before any button logic, because
        /// needShowBtnWatchAds compares against it.
        /// </summary>
        int rewardIndex = 0;

        static void Log(object message)
        {
            var timestampSinceStarUp = Time.realtimeSinceStartup;
            Utils.Log("DailyReward", timestampSinceStarUp + ":" + message);
        }

        /// <summary>
        /// Counts claims still open: 2 when today's claim is due (the claim and its video bonus), 1
        /// when only the video claim for the last claimed day is left, otherwise 0. Calling
        /// hasDailyReward may also reset a broken streak.
        /// </summary>
        public static int countUnclaimedReward()
        {
            if (hasDailyReward()) {
                return 2;
            } 

            var lastDailyReward = PlayerPrefs.GetInt(PREFS_LAST_DAILY_REWARD, 0);
            var lastRewardWatchVideo = PlayerPrefs.GetInt(PREFS_LAST_DAILY_REWARD_WATCH_VIDEO, -1);
            // After a normal claim the stored index has moved one ahead, so the day just claimed
            // is the one before it (0 wraps to 5); its video claim is open until it is recorded.
            var index = (lastDailyReward + 5) % 6;
            if (index != lastRewardWatchVideo)
            {
                return 1;
            }

            return 0;
        }
        void Start()
        {
            GameSystem.currentScene = "DailyReward";
            Log("Start");
            posCenter = btnClaim.transform.localPosition;
            posCenter.x = 0;
            // With no claim due today the stored index already points past today's claimed day, so
            // step back to show that day; index 0 wraps to 5. The check runs first, as a broken
            // streak clears the index.
            bool rewardDue = hasDailyReward();
            // Example: a stored 4 with no claim due shows index 3, and items 0 to 2 get ticks.
            rewardIndex = PlayerPrefs.GetInt(PREFS_LAST_DAILY_REWARD, 0);
            if (!rewardDue)
            {
				rewardIndex--;
				if (rewardIndex < 0) rewardIndex = 5;
            }

			// Must run after rewardIndex is set, because the button choice compares the stored
			// video index with it.
			setupButtons();

            Log("decorate start");
			//Mark all the item before rewardIndex as claimed
            for (int i = 0; i < rewardIndex; i++) decorateClaimed(transformRewardItems.GetChild(i));

			//Mark the item for claiming
            rewardItem = transformRewardItems.GetChild(rewardIndex);
            // The item's Main child becomes clickable at runtime and goes to onBtnClick, the same
            // handler as the claim button.
            rewardItem.Find("Main").gameObject.AddComponent<Button>().onClick.AddListener(onBtnClick);
			//Decorate claimable item
            decorateClaimable(rewardItem);
			//if today there is no reward, then rewardItem show be claimed already
            if (!hasDailyReward() && !needShowBtnWatchAds())
            {
                decorateClaimed(rewardItem);
            }
            else
            {
                SoundManager.instance.playClip(audioOnOpenPopup);
            }
            Log("decorate end");

            //Set number and id for each item. 
            for (int i = 0; i < transformRewardItems.childCount; i++)
            {
                // Child 0 gets day number 1, and each amount text shows its reward, e.g. child 5
                // shows 100. Texts removed by decorateClaimed are still found, because Destroy
                // only takes effect after this frame.
                transformRewardItems.GetChild(i).Find("Title").GetComponent<LocalizedMappingText>().updateValues(new string[] { (i + 1).ToString() });
                transformRewardItems.GetChild(i).Find("Main/Text").GetComponent<Text>().text = rewards[i].number.ToString();

            }
            Log("set amount end");

            fadeIn();
        }

        /// <summary>
        /// Picks labels and layout from two checks: whether the video claim is still open for
        /// rewardIndex, and whether today's claim is due. Due with video open gives Claim plus a
        /// double button. Not due with video open gives Close plus claim again. With no video open,
        /// Claim is centered, or reads Close when nothing is due.
        /// </summary>
        void setupButtons()
        {
            Log("setupButtons start");
            var btnLabel = LeanLocalization.GetTranslationText("claim");
            var desLabel = LeanLocalization.GetTranslationText("next_reward_available_in_tomorrow");
            if (needShowBtnWatchAds())
            {
                btnWatch.SetActive(true);
                var claimCenterPos = posCenter;
                // Mirrors the watch button across the center: a watch button at x 150 puts Claim
                // at x -150, keeping Claim's own y.
                claimCenterPos.x = -btnWatch.transform.localPosition.x;
                btnClaim.transform.localPosition = claimCenterPos;


                desLabel = LeanLocalization.GetTranslationText("watch_ads_to_claim_reward_again");
                var txtWatchAdsClaimAgainLabel = LeanLocalization.GetTranslationText("claim_again");

                if (hasDailyReward())
                {
                    desLabel = LeanLocalization.GetTranslationText("watch_ads_to_double_reward");
                    txtWatchAdsClaimAgainLabel = LeanLocalization.GetTranslationText("claim_x2");
                }
                else
                {
                    btnLabel = LeanLocalization.GetTranslationText("close");
                }

                btnWatch.GetComponentInChildren<Text>().text = txtWatchAdsClaimAgainLabel;
            }
            else
            {
                txtDes.text = LeanLocalization.GetTranslationText("next_reward_available_in_tomorrow");
                btnWatch.SetActive(false);
                btnClaim.transform.localPosition = posCenter;
                if (!hasDailyReward())
                {
                    btnLabel = LeanLocalization.GetTranslationText("close");
                }
            }

            btnClaim.GetComponentInChildren<Text>().text = btnLabel;
            txtDes.text = desLabel;

            //running text update
            var runningText = txtDes.transform.parent.GetComponent<RunningText>();
            if (runningText != null) {
                // The overlap check runs 0.1 s after the label text has been set above.
                DOVirtual.DelayedCall(0.1f, () => {
                    runningText.checkOverlap();
                });
            }
            Log("setupButtons end");
        }

        //Claim button
        public void onBtnClick()
        {
            // A due claim pays the single amount and moves to the next day. Otherwise the button
            // reads Close and only dismisses the popup.
            if (hasDailyReward())
            {
                claimReward(1, true);
            }
            else
            {
                SoundManager.playSoundOnClick();
                fadeOut();
            }
        }

        /// <summary>
        /// Records the video day before claiming in both cases. When due, it pays double and moves
        /// on: with index 2 recorded and the stored next index now 3, countUnclaimedReward finds
        /// (3+5)%6 = 2 and returns 0. When not due, it pays the already claimed day once more
        /// without moving on.
        /// </summary>
        void claimWatchAdsReward()
        {
            if (hasDailyReward()) {
                PlayerPrefs.SetInt(PREFS_LAST_DAILY_REWARD_WATCH_VIDEO, rewardIndex);
                claimReward(2, true);
            } else {
                PlayerPrefs.SetInt(PREFS_LAST_DAILY_REWARD_WATCH_VIDEO, rewardIndex);
                claimReward(1, false);
            }
        }

        //Watch ads button
        public void onBtnWatchClick()
        {
            Debug.Log("====> DailyRewardScene.onBtnWatchClick==" + name);
            SoundManager.playSoundOnClick();
            // The last argument names this scene's callback; the reward comes back later through
            // ZjzclaimWatchAdsReward.
            AndroidJavaObject jobj = new AndroidJavaClass("com.selrobex.KdTool");
            jobj.CallStatic("showKds", "video", 2, "Canvas,ZjzclaimWatchAdsReward,double");
        }

        /// <summary>
        /// Waits until the additive scene has loaded, because its dialog can only be found after
        /// that. The dialog's callback then grants the video claim.
        /// </summary>
        IEnumerator showDialogDiamondRewarded (int diamondAmount) {
			yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogDiamondRewarded", LoadSceneMode.Additive);
            var dialog = GameObject.FindObjectOfType<DialogDiamondRewarded>();
            dialog.setDiamondAmount(diamondAmount);
            dialog.setNoEffect();
            dialog.setCallback(() => {
                claimWatchAdsReward();
            });
        }

        void fadeIn()
        {
            TransformEffect.slideDownForCanvasMatchedWidth(transformRewardItems.parent);
            // From() fades the image in from alpha 0 to its current alpha over 0.3 s.
            GetComponent<Image>().DOFade(0f, 0.3f).From();
        }

        bool needShowBtnWatchAds()
        {
            // True until the video claim for the shown day is recorded. With nothing stored, the
            // default -1 never matches an index from 0 to 5.
            return PlayerPrefs.GetInt(PREFS_LAST_DAILY_REWARD_WATCH_VIDEO, -1) != rewardIndex;
        }

        void decorateClaimed(Transform item)
        {
            // Swaps the amount text for a tick, placed under the item with the prefab's local
            // transform.
            Destroy(item.Find("Main/Text").gameObject);
            Instantiate(prefabTickIcon, item, false);
        }

        void decorateClaimable(Transform item)
        {
            // GetComponentInChildren also checks the item itself, so the first Image found, which
            // may be on the item, gets the glow sprite.
            item.GetComponentInChildren<Image>().sprite = glowBg;
        }

        /// <summary>
        /// multiply scales the diamond amount, and increaseIndex moves the streak to the next day.
        /// Analytics logs the day as the stored index plus 1, read before saveTheReward moves it.
        /// fadeOut starts at once; the card effect starts 0.1 s later.
        /// </summary>
        public void claimReward(int multiply, bool increaseIndex)
        {
            if (claimed)
                return;
            RubyAnalytics.logEventAction("daily_reward_claim", 
                                         "days", (PlayerPrefs.GetInt(PREFS_LAST_DAILY_REWARD, 0) + 1).ToString());
            claimed = true;
            saveTheReward(multiply, increaseIndex);
            SoundManager.instance.playClip(audioOnClaimReward);
            fadeOut();
            DOVirtual.DelayedCall(0.1f, () => runEffectClaimReward(multiply));
            DailyRewardNotification.updateUI();
        }

        //Move the card to center, scale, move to position to collect diamond, destroy it
        void runEffectClaimReward(int multiply)
        {
            var card = rewardItem.Find("Main");
            var parent = GameObject.Find("DiamondHolder");
            // Only the shown number is doubled, e.g. 30 shows 60; saveTheReward has already
            // credited the real amount.
            if (multiply > 1)
            {
                card.Find("Text").GetComponent<Text>().text = (rewards[rewardIndex].number * 2).ToString(); ;
            }
			//Disable input event
			parent.transform.Find("TouchBlock").GetComponent<Image>().raycastTarget = true;
            //Ensure the target don't dispear when changing scene
            DontDestroyOnLoad(parent);
            // Under the holder, the card stays on screen after fadeOut unloads this scene. It then
            // moves to the holder's center and doubles in size over 0.4 s.
            card.SetParent(parent.transform);
            card.DOLocalMove(Vector3.zero, animTime);
            card.DOScale(2f, animTime).OnComplete(() =>
            {
                // The reward type picks the ending: diamonds fly to the counter, and any other
                // type flies to a footer button.
                if (rewards[rewardIndex].type.Equals(Reward.TYPE_DIAMOND))
                {
                    claimDiamond(card, parent);
                }
                else
                {
                    claimItem(card, parent);
                }
            });
        }

        /// <summary>
        /// Icons leave in reverse child order, each 0.15 s after the one before. With three icons,
        /// child 2 starts at 0.15 s, child 1 at 0.30 s and child 0 at 0.45 s, so child 0 finishes
        /// last.
        /// </summary>
        void claimDiamond(Transform card, GameObject parent)
        {
            var diamondUI = FindObjectOfType<DiamondUIDirector>();
            var top = diamondUI.transform.Find("Icon").position;
            // The counter icon's world position is turned into the menu object's local space, then
            // halved to give the move target.
            var target = GameObject.Find("Menu Songbook").transform.InverseTransformPoint(top);
            var diamondGroup = card.Find("DiamondGroup");
            var delay = 0f;
            var needPlayGemsSound = true;
            for (int i = diamondGroup.childCount - 1; i >= 0; i--)
            {
                // A copy of i for the closure, so each completion callback sees its own index.
                var index = i;
                var diamondIcon = diamondGroup.GetChild(i);
                delay += 0.15f;

                diamondIcon.DOScale(0.4f, animTime).SetEase(Ease.InQuad).SetDelay(delay);
                diamondIcon.DOLocalMoveX(target.x/2, animTime).SetDelay(delay).SetEase(Ease.Linear);
                diamondIcon.DOLocalMoveY(target.y/2, animTime).SetDelay(delay).OnComplete(() =>
                {
                    diamondIcon.GetComponent<Image>().DOFade(0f, 0.2f);
                    // Child 0 arrives last, so only it refreshes the counter, fades and destroys
                    // the holder, and calls onDismiss.
                    if (index == 0)
                    {
                        diamondUI.updateUI();
                        parent.GetComponent<CanvasGroup>().DOFade(0f, 0.2f).OnComplete(() =>
                        {
                            Destroy(parent);
                            if (onDismiss != null)
                                onDismiss();
                        });
                    }

                    // This flag is shared by all the callbacks, so the sound plays once, when the
                    // first icon arrives.
                    if (needPlayGemsSound) {
                        SoundManager.instance.playClip(audioOnCollectDiamond);
                        needPlayGemsSound = false;
                    }
                });
            }
        }

        /// <summary>
        /// Flies the whole group at once to a footer button of the menu, then fades its images and
        /// the holder, destroys the holder and calls onDismiss.
        /// </summary>
        void claimItem(Transform card, GameObject parent)
        {
            //Find position
            var top = GameObject.Find("Menu Songbook").transform.GetChild(0).Find("Footer").Find("Facebook");
            var target = GameObject.Find("Menu Songbook").transform.InverseTransformPoint(top.position);
            //Move
            var itemGroup = card.Find("DiamondGroup");
            // Made the last sibling so the group draws above the card's other children.
            itemGroup.SetAsLastSibling();
            itemGroup.DOScale(0.5f, animTime).SetEase(Ease.InQuad);
            itemGroup.DOLocalMoveX(target.x / 2, animTime).SetEase(Ease.Linear);
            itemGroup.DOLocalMoveY(target.y / 2, animTime).OnComplete(()=> {
                SoundManager.instance.playClip(audioOnCollectDiamond);
                for (int i = 0; i < itemGroup.childCount; i++)
                {
                    itemGroup.GetChild(i).GetComponent<Image>().DOFade(0f, 0.2f);
                }
                //Destroy cards
                parent.GetComponent<CanvasGroup>().DOFade(0f, 0.2f).OnComplete(()=> {
                    Destroy(parent);
                    if (onDismiss != null)
                        onDismiss();
                });
            });
        }

        /// <summary>
        /// Credits number × multiply diamonds (e.g. 50 × 2 = 100). When asked, it moves the stored
        /// index forward, wrapping from 5 to 0. It always stamps today's date, which makes
        /// hasDailyReward return false for the rest of the day.
        /// </summary>
        void saveTheReward(int multiply, bool increaseIndex)
        {
            var reward = rewards[rewardIndex];
            if (reward.type.Equals(Reward.TYPE_DIAMOND))
            {
                var amount = reward.number * multiply;
                Diamond.updateUserDiamond(amount);
                Diamond.logEventCurrencyIncome("daily", amount);
            }

            if (increaseIndex)
            {
                var nextIndex = rewardIndex + 1;
                if (nextIndex >= 6) nextIndex = 0;
                PlayerPrefs.SetInt(PREFS_LAST_DAILY_REWARD, nextIndex);
            }

            PlayerPrefs.SetInt(PREFS_CLAIM_DAILY, DateTimeHelper.dateToNumber());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Slides the items up and fades the background over 0.3 s; the scene is unloaded only when
        /// the slide ends.
        /// </summary>
        private void fadeOut()
        {
            TransformEffect.slideUpForCanvasMatchedWidth(transformRewardItems.parent).OnComplete(() => {
                GameSystem.currentScene = "Songbook";
                // A claim dismisses the popup at the end of its animation; closing without one
                // must too, or the popups queued after this one never show.
                if (!claimed && onDismiss != null) onDismiss();
                SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DailyReward");
            });
            GetComponent<Image>().DOFade(0f, 0.3f);
        }

        //=============================
        #region AboutTime

        //Check if it is time to reward the reward item
        internal static bool hasDailyReward()
        {
            Log("hasDailyReward start");
            // Compares calendar days. A claim today gives 0 days and false; a claim yesterday
            // gives 1 and true. Two or more days deletes both keys and returns true, so later
            // calls treat the user as new.
            var prefsClaimDaily = PlayerPrefs.GetInt(PREFS_CLAIM_DAILY, 0);
            var result = false;
            // A new user also has the index cleared, so the streak starts at day 0.
            if (prefsClaimDaily == 0) //First time user
            {
                PlayerPrefs.DeleteKey(PREFS_LAST_DAILY_REWARD);
                PlayerPrefs.Save();
                result = true;
            }
            else
            {
                // The time of day is dropped, so a claim made late in the evening is due again
                // just after midnight.
                DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                // Unpacks the dateToNumber value: divided by 10000 gives the year, divided by 100
                // then mod 100 the month, and mod 100 the day.
                DateTime prefsClaimDay = new DateTime(prefsClaimDaily / 10000, prefsClaimDaily / 100 % 100, prefsClaimDaily % 100);
                TimeSpan ts = now - prefsClaimDay;
                if (ts.Days > 1) //Pass more than a day
                {
                    PlayerPrefs.DeleteKey(PREFS_LAST_DAILY_REWARD);
                    PlayerPrefs.DeleteKey(PREFS_CLAIM_DAILY);
                    PlayerPrefs.Save();
                }
                result = ts.Days >= 1;
            }

            Log("hasDailyReward result=" + result);
            return result;
        }

        #endregion

        //=============================
        #region Java to android
        void OnEnable()
		{
            // Listens for the back key only while the popup is enabled.
            BackPressHandler.addListener(this);
		}

		void OnDisable()
		{
            BackPressHandler.removeListener(this);
		}

        public bool onBackPress()
        {
            // After a claim the popup is already closing.
            if (!claimed)
                fadeOut();
            return true;
        }

        /**
         * This method is a java callback
         */
        private void ZjzclaimWatchAdsReward(string re)
        {
            // Same steps as claimWatchAdsReward; this entry point receives the callback's string,
            // which is not read.
            if (hasDailyReward())
            {
                PlayerPrefs.SetInt(PREFS_LAST_DAILY_REWARD_WATCH_VIDEO, rewardIndex);
                claimReward(2, true);
            }
            else
            {
                PlayerPrefs.SetInt(PREFS_LAST_DAILY_REWARD_WATCH_VIDEO, rewardIndex);
                claimReward(1, false);
            }
        }

        /// <summary>
        /// Asks for a rewarded video like onBtnWatchClick. Only the first field of the callback
        /// string differs, and no click sound plays.
        /// </summary>
        void showRewardedVideoForIap(Evvezo.Utils.TypeReward t) {
            Debug.Log("====> DailyRewardScene.onBtnWatchClick==" + name);
            AndroidJavaObject jobj = new AndroidJavaClass("com.selrobex.KdTool");
            jobj.CallStatic("showKds", "video", 2, "IAPManager,ZjzclaimWatchAdsReward,double");
        }
        /// <summary>
        /// Same request as onBtnWatchClick, without the click sound.
        /// </summary>
        void showRewardedVideo(Evvezo.Utils.TypeReward t) {
            Debug.Log("====> DailyRewardScene.onBtnWatchClick==" + name);
            AndroidJavaObject jobj = new AndroidJavaClass("com.selrobex.KdTool");
            jobj.CallStatic("showKds", "video", 2, "Canvas,ZjzclaimWatchAdsReward,double");
        }
        #endregion
    }

    /// <summary>
    /// A reward entry: its type picks the claim path, and its number is the base amount.
    /// </summary>
    class Reward
    {
        //Reward item types
        public const string TYPE_ITEM_PERFECT = "reward item perfect";
        public const string TYPE_ITEM_ONETOUCH = "reward item onetouch";
        public const string TYPE_DIAMOND = "reward diamond";
        public string type;
        public int number;
        public Reward(string type, int number)
        {
            this.type = type;
            this.number = number;
        }
    }
}

public static class DateTimeHelper
{
    /// <summary>
    /// Packs the local date as year×10000 + month×100 + day, so larger numbers are later dates and
    /// hasDailyReward can unpack them.
    /// </summary>
    public static int dateToNumber()
    {
        var date = DateTime.Now;
        return date.Year * 10000 + date.Month * 100 + date.Day;
    }

	public static long ToUnixTimeSeconds(this DateTime date)
	{
	        // Counts whole seconds from the Unix epoch using the date's clock fields as they are,
	        // with no time zone conversion; the cast drops fractions.
	        return (long)(date - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
	}
}
