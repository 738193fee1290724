/*
 * Runs the free-diamonds-for-a-rewarded-video button. When the remote new-pricing flag is on, the
 * reward grows with today's count of watched ads; otherwise it is a flat 5. A click shows a
 * rewarded video through AdsManager. Its callback checks a separate per-day claim count in
 * PlayerPrefs and either calls the native KdTool class to show a video or shows a limit toast.
 * ZjzShowDialogDiamondRewarded, whose name is passed to that native call, records the claim and
 * opens the additive reward dialog. Closing the dialog grants the diamonds and advances the reward
 * tier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evvezo.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class ItemGetDiamondFree : MonoBehaviour
    {
        public Text value;
        public AudioClip sfx;
        
        // 记录点击量
        public int Zjzclicktime = 0;
        
        /// <summary>
        /// Starts at 5 and is recomputed by updateRewardAmount; getDiamondAmount returns this
        /// value.
        /// </summary>
        private int diamondReward = 5;

        void Start()
        {
            updateRewardAmount();
        }

        public void updateRewardAmount(bool increase = false)
        {
            if (!RemoteConfig.getInstance().getConfigNewPricing())
            {
                value.text = "X" + diamondReward;
                return;
            }

            int numWatched = PlayerPrefs.GetInt("watchingCount", 0);
            int lastWatchedDate = PlayerPrefs.GetInt("lastWatchedAdDate", 0);
            // The date is packed as an integer in year, month, day order, so month 3 day 7 adds
            // 307 and any later day compares greater.
            var today = System.DateTime.Now.Year * 10000 + System.DateTime.Now.Month * 100 + System.DateTime.Now.Day;
            // A stored date earlier than today, or the default 0, resets the watch count, so the
            // tiers restart each day.
            if (today - lastWatchedDate > 0)
                numWatched = 0;

            if (increase)
                numWatched++;

            // The count wraps after 4. At 4, one more watch gives 5, which resets to 0, so rewards
            // cycle through 5, 10, 15, 20 and 25 and then back to 5.
            if (numWatched > 4)
                numWatched = 0;

            // For example, a numWatched of 2 gives 5 × 3 = 15.
            diamondReward = 5 * (numWatched + 1);
            // The scale-up animation plays only when the tier actually rose. After a wrap to 0,
            // the text is set directly.
            if (increase && numWatched > 0)
            {
                if (sfx != null)
                    SoundManager.instance.playClip(sfx);

                value.transform.DOScale(2, 0.1f).SetEase(Ease.InQuad).OnComplete(() =>
                {
                    value.text = "X" + diamondReward;
                    value.transform.DOScale(1, 0.1f).SetEase(Ease.OutQuad);
                });
            }
            else
            {
                value.text = "X" + diamondReward;
            }

            // Today's date is written on every call, including the plain refresh from Start, so
            // the daily reset happens only on the first call of a new day.
            PlayerPrefs.SetInt("watchingCount", numWatched);
            PlayerPrefs.SetInt("lastWatchedAdDate", today);
            PlayerPrefs.Save();
        }

        public void onClickButtonGetDiamondFree()
        {
            Debug.Log("====> ItemGetDiamondFree.onClickButtonGetDiamondFree==" + gameObject.name);

            SoundManager.playSoundOnClick();

            getDiamondAmount();

            FindObjectOfType<AdsManager>().ShowRewardedVideo("diamond", t =>
            {
                // 广告领取的每天是否超过3个
                string zjznowt = PlayerPrefs.GetString("zjznowtime", "");
                int zjzclickt = PlayerPrefs.GetInt("zjzclicktime", 0);

                // This key is the date as a yyyyMMdd string, kept apart from the integer date above.
                string zjzm = System.DateTime.Today.ToString("yyyyMMdd");
                // The claim counter has its own string date. A date other than today treats the
                // stored count as 0.
                if (!zjznowt.Equals(zjzm))
                {
                    // 如果当前日期和缓存保存的上次的点击数不是同一天，那么就会自动清0点击量，重新记录
                    zjzclickt = 0;
                }

                // Claims are capped at three per day; ZjzShowDialogDiamondRewarded increments and
                // stores this count.
                if (zjzclickt < 3)
                {
                    using var kdTool = new AndroidJavaClass("com.kdivs.KdTool");
                    kdTool.CallStatic("showKds", "video", 1, "ItemDiamondFree,ZjzShowDialogDiamondRewarded,fivegems");
                }
                else
                {
                    using var activity = new AndroidJavaClass("com.unity3d.player.UnityPlayerActivity");
                    activity.CallStatic("ZjzToast", "今日领取已达上限");
                }
            });
        }

        IEnumerator showDialogDiamondRewarded(int diamondAmount)
        {
            DialogDiamondStoreScript dialogDiamondStore = FindObjectOfType<DialogDiamondStoreScript>();
            if (dialogDiamondStore != null)
            {
                // Fades out the store's first child while the reward dialog loads; the dialog
                // callback fades it back in.
                dialogDiamondStore.transform.GetChild(0).GetComponent<CanvasGroup>().DOFade(0, 0.3f);
            }
            // Waits for the additive scene to finish loading so that FindObjectOfType can locate
            // the dialog in it.
            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogDiamondRewarded", LoadSceneMode.Additive);
            DialogDiamondRewarded dialog = FindObjectOfType<DialogDiamondRewarded>();
            dialog.setDiamondAmount(diamondAmount);
            dialog.setCallback(() =>
            {
                // Diamonds are granted only when the dialog callback runs.
                // updateRewardAmount(true) then moves the button to the next tier.
                Diamond.updateUserDiamond(diamondAmount);
                updateRewardAmount(true);


                if (dialogDiamondStore != null)
                {
                    dialogDiamondStore.transform.GetChild(0).GetComponent<CanvasGroup>().DOFade(1, 0.3f);
                    // Refreshes the store after the balance has changed.
                    dialogDiamondStore.updateRequirement();
                }
               
            });
            
        }

        internal int getDiamondAmount()
        {
            return this.diamondReward;
        }

        public void ZjzShowDialogDiamondRewarded(string re)
        {
            Debug.Log("====> ItemGetDiamondFree.ZjzShowDialogDiamondRewarded ==" + re);
            // The native payload is a tag, so it is overwritten with the reward the button shows.
            re = "" + diamondReward;

            // 达到了3个时将不会领取，在onClickButtonGetDiamondfree函数中处理
            // 记录每天的日期
            string zjzm = System.DateTime.Today.ToString("yyyyMMdd");
            // Counts on from today's stored claims, so the cap holds across store visits.
            Zjzclicktime = (PlayerPrefs.GetString("zjznowtime", "").Equals(zjzm) ? PlayerPrefs.GetInt("zjzclicktime", 0) : 0) + 1;
            PlayerPrefs.SetInt("zjzclicktime", Zjzclicktime);
            PlayerPrefs.SetString("zjznowtime", zjzm);
            
            // Turns the reward text back into a whole number, for example "15" gives 15.
            int diamondAmount = (int) float.Parse(re);
            
            StartCoroutine(showDialogDiamondRewarded(diamondAmount));
            
        }
    }
}
