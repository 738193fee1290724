/*
 * Labels one reward tier from the list of rank thresholds in ChallengeReward.range and, from index
 * 3 on, shows its diamond count.
 */
using QuaroNor.Parse;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeRewardItem : MonoBehaviour
{
    public Text rank;
    public GameObject diamondIcon;
    public GameObject giftboxIcon;
    public Text rewardValue;
    public Image glowBg;

    public void setData(int index, List<ChallengeReward> challengeRewards)
    {
        var reward = challengeRewards[index];
        // With ranges 1, 2, 4 and 11, the labels read First place, Top 3, Top 10 and 10+: each
        // tier ends one below where the next starts.
        if (reward.range == 1)
        {
            rank.text = "First place";
        }
        else if (index == challengeRewards.Count - 1)
        {
            rank.text = (reward.range - 1) + "+";
        }
        else
        {
            rank.text = "Top " + (challengeRewards[index + 1].range - 1);
        }
        if (index >= 3)
        {
            rewardValue.text = "x" + reward.diamond;
        }
    }

    internal void setGlow(bool isGlow)
    {
    }
}
