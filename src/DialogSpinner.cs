/*
 * Runs a reward spinner dialog over six reward slots filled with balls of one class. setData fills
 * the slots and starts spin, which tweens a step counter upward. Each whole step moves the glow
 * and plays a sound, and getSpinnerItem maps each step to a slot. When the tween ends,
 * collectTheReward grants the slot under the final count and opens a reward dialog scene
 * additively. Closing that reward dialog shows the gift box dialog if the user still holds gift
 * boxes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Localization;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DialogSpinner : Dialog
{
    /// <summary>
    /// Needs at least six entries, because getSpinnerItem can return indices 0 to 5.
    /// </summary>
    public List<SpinnerItem> spinnerItems;
    public LocalizedMappingText dialogTitle;
    /// <summary>
    /// Step counter that only grows; the glowing slot is always getSpinnerItem(count).
    /// </summary>
    private int count = 0;
    private int ballClass;
    
    /// <summary>
    /// rewardIndex is zero-based and ball classes start at one, so index 0 selects class 1.
    /// generateItemData must return at least spinnerItems.Count items or the fill loop goes out of
    /// range.
    /// </summary>
    public void setData(int rewardIndex)
    {
        ballClass = rewardIndex + 1;
        List<SpinnerItemData> itemsData = generateItemData();
        for (int i = 0; i < spinnerItems.Count; i++) spinnerItems[i].setData(itemsData[i]);

        count = 0;
        getSpinnerItem(count).setGlow();
        spin();
    }

    IEnumerator spinFreeStyle()
    {
        var wait = new WaitForSeconds(1f);
        while (true)
        {
            yield return wait;
            getSpinnerItem(count).setGlowless();
            count = count + 1;
            getSpinnerItem(count).setGlow();
        }
    }

    SpinnerItem getSpinnerItem(int count)
    {
        // Steps 0..5 map to slots 0,1,2,5,4,3, so the glow visits slot 2 before slot 5 and cycles
        // back to 0 after slot 3. For example, step 9 gives 9 % 6 = 3, and 8 - 3 = 5.
        int index = count % 6;
        if (index > 2) index = 8 - index;
        return spinnerItems[index];
    }

    public void spin()
    {
        // Stops any glow-cycling coroutine so it does not move the glow while the tween runs.
        StopAllCoroutines();

        // Adds 36 to 47 steps (the int overload of Random.Range excludes the maximum), which is
        // six to just under eight full cycles.
        int max = this.count + Random.Range(6 * 6, 8 * 6);
        // SetSpeedBased makes 8 a speed of 8 steps per second, so 40 steps last about 5 seconds.
        // If one frame covers several steps, the skipped slots never glow.
        DOVirtual.Float(count, max, 8f, x =>
        {
            if ((int)x > count)
            {
                getSpinnerItem(count).setGlowless(0.3f);
                count = (int)x;

                SpinnerItem centerItem = getSpinnerItem(count);
                centerItem.setGlow();
                centerItem.playSound();
            }
        }).SetSpeedBased().SetEase(Ease.InOutQuad).OnComplete(collectTheReward);
    }

    /// <summary>
    /// The tween ends exactly at max, so count already points at the winning slot.
    /// </summary>
    void collectTheReward()
    {
        SpinnerItem winnerItem = getSpinnerItem(count);
        Transform ballTrans = winnerItem.transform.GetChild(0);
        SpinnerItemData rewardData = winnerItem.data;

        if (rewardData.type.Equals(SpinnerItem.TYPE_BALL))
        {
            BallData ballData = (BallData)rewardData.value;
            print("claimed ball: " + ballData.ballName);

            BallHelper.setActive(ballData);
            // The half-second delay keeps the winning glow visible before the result dialog loads.
            DOVirtual.DelayedCall(.5f, () => StartCoroutine(showDialogBallRewarded(ballData)));
        }
        else if (rewardData.type.Equals(SpinnerItem.TYPE_DIAMOND))
        {
            print("claimed diamond x" + rewardData.value);

            // The value is read as an int here, so diamond entries must store an int.
            Diamond.updateUserDiamond((int)rewardData.value);
            DiamondUIDirector.updateAllObjects();
            DOVirtual.DelayedCall(.5f, () => StartCoroutine(showDialogDiamondRewarded((int)rewardData.value)));
        }
    }

    IEnumerator showDialogBallRewarded(BallData ballData)
    {
        yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogBallRewarded2", LoadSceneMode.Additive);
        var dialogBallRewarded = FindObjectOfType<DialogBallRewarded2>();
        dialogBallRewarded.setData(ballData);
        // The callback runs the coroutine on GameSystem.instance, not on this dialog, which is set
        // to close one second later. The static coroutine does not depend on this object staying
        // alive.
        dialogBallRewarded.onClosed = () =>
        {
            GameSystem.instance.StartCoroutine(continueSpinning());
        };
        DOVirtual.DelayedCall(1f, closeDialog);
    }

    IEnumerator showDialogDiamondRewarded(int diamondValue)
    {
        yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogDiamondRewarded2", LoadSceneMode.Additive);
        var dialogDiamondRewarded = FindObjectOfType<DialogDiamondRewarded2>();
        dialogDiamondRewarded.setDiamondAmount(diamondValue);
        dialogDiamondRewarded.onClosed = () =>
        {
            GameSystem.instance.StartCoroutine(continueSpinning());
        };
        DOVirtual.DelayedCall(1f, closeDialog);
    }

    static IEnumerator continueSpinning()
    {
        // With no gift boxes left, the chain ends after the reward dialog.
        if (User.main.giftboxes > 0)
        {
            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogGiftBoxRewarded", LoadSceneMode.Additive);
            // The reward passed on carries the user's whole current gift box count.
            var reward = new QuaroNor.Parse.ChallengeReward();
            reward.giftbox = User.main.giftboxes;
            var dialog = FindObjectOfType<DialogGiftboxRewarded>();
            dialog.setData(reward);
        }
    }

    List<SpinnerItemData> generateItemData()
    {
        var items = new List<SpinnerItemData>();

        List<BallData> allBalls = BallHelper.getListBallData();
        List<BallData> ballGroup = Utils.filter(allBalls, ball => ball.ballClass == ballClass);
        // Picks up to six balls of the class. A smaller class yields fewer items than there are
        // slots.
        List<BallData> ballListRandom = Utils.sample(ballGroup, 6);

        for (int i = 0; i < ballListRandom.Count; i++)
            items.Add(new SpinnerItemData(SpinnerItem.TYPE_BALL, ballListRandom[i]));

        return items;
    }

    protected override void removeSelf()
    {
        SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/RewardSpinner");
    }
    public override bool onBackPress()
    {
        return false;
    }
}

/// <summary>
/// Holds one slot's reward. type is compared with SpinnerItem.TYPE_BALL or TYPE_DIAMOND, and value
/// holds a BallData or an int to match.
/// </summary>
public class SpinnerItemData
{
    public string type;
    public object value;

    public SpinnerItemData(string type, object value)
    {
        this.type = type;
        this.value = value;
    }
}
