// Part of the stand-in for the Unity player: the DailyReward scene (the daily reward popup) with its six day cards, and the
// holder the claimed card flies in.
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void DailyReward()
        {
            // The root is the receiver the ad bridge's callback names ("Canvas").
            var popup = DialogRoot<DailyRewardScene>("Canvas", false);
            popup.transformRewardItems = Kit.Child(popup.transform.GetChild(0), "RewardItems").transform;
            for (int day = 0; day < 6; day++)
            {
                Transform card = Kit.Child(popup.transformRewardItems, "Day" + (day + 1)).transform;
                Kit.Inspector(Kit.Child(card, "Title", typeof(Text)).AddComponent<LocalizedMappingText>(), "phraseName", "daily_reward_day");
                Transform main = Kit.Child(card, "Main", typeof(Image)).transform;
                Kit.Child(main, "Text", typeof(Text));
                Transform diamonds = Kit.Child(main, "DiamondGroup").transform;
                for (int i = 0; i < 3; i++) Kit.Child(diamonds, "Diamond" + i, typeof(Image));
            }
            Kit.Fill(popup);
            Kit.Child(popup.btnClaim.transform, "Text", typeof(Text));
            Kit.Child(popup.btnWatch.transform, "Text", typeof(Text));
            // The holder the claimed card flies in, over every scene; its touch block stops taps meanwhile.
            Kit.Child(Kit.Child(null, "DiamondHolder", typeof(CanvasGroup)).transform, "TouchBlock", typeof(Image));
        }
    }
}
