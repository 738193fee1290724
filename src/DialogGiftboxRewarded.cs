/*
 * Shows a challenge reward as either gift boxes or diamonds, depending on whether reward.giftbox
 * is positive, and sets the title, button label and amount to match. The action button closes the
 * dialog. For gift boxes it then spends one stocked box and opens the reward spinner scene from a
 * coroutine on GameSystem.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using QuaroNor;
using QuaroNor.Parse;
using UnityEngine.SceneManagement;
using Lean.Localization;

public class DialogGiftboxRewarded : Dialog
{
    public LocalizedMappingText dialogTitle;
    public Text textActionButton;
    public Text textRewardValue;
    public GameObject giftBox;
    public GameObject diamondGroup;

    bool isRewardGiftBox;

    public void setData(ChallengeReward reward)
    {
        // A reward with both gift boxes and diamonds shows only the gift boxes. A giftbox count of
        // 0 or less shows the diamond amount.
        isRewardGiftBox = reward.giftbox > 0;
        giftBox.SetActive(isRewardGiftBox);
        diamondGroup.SetActive(!isRewardGiftBox);
        if (isRewardGiftBox)
        {
            // The gift-box title is filled with the user's stocked box count, not the reward
            // amount, and keeps its existing phrase.
            dialogTitle.updateValues(new string[] { User.main.giftboxes+""});
            textActionButton.GetComponent<LeanLocalizedText>().PhraseName = "open_now";
            textRewardValue.text = "x" + reward.giftbox;
        }
        else
        {
            dialogTitle.PhraseName = "you_got_reward";
            dialogTitle.updateValues(new string[] { reward.diamond + "" });
            textActionButton.GetComponent<LeanLocalizedText>().PhraseName = "claim";
            textRewardValue.text = "x" + reward.diamond;
        }
        
    }

    public void onClickActionButton()
    {
        // The box is spent only in the close callback, after the dialog has finished closing.
        closeDialog(() =>
        {
            if (isRewardGiftBox)
            {
                RubyAnalytics.logEventCount("open_gift_box");
                // Opening uses the box up, so the spinner's reopening of this dialog ends with the
                // last box.
                User.main.giftboxes--;
                GameSystem.instance.StartCoroutine(showSpinner());
            }
        });
    }

    /// <summary>
    /// Runs on GameSystem because this dialog unloads meanwhile. A stocked box carries no tier, so
    /// it opens as the lowest one.
    /// </summary>
    static IEnumerator showSpinner()
    {
        yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/RewardSpinner", LoadSceneMode.Additive);
        // Runs after the additive load finishes, so the spinner component can be found.
        FindObjectOfType<DialogSpinner>().setData(GiftBoxDetailScene.CLASS_SILVER);
    }

    protected override void removeSelf()
    {
        SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogGiftBoxRewarded");
    }
}
