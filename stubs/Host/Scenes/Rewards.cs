// Part of the stand-in for the Unity player: the gift boxes: RewardSpinner, DialogGiftBoxRewarded, DialogBallRewarded2 and GiftBoxDetailScene.
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The spinner: six slots in walk order around its 2×3 grid, each with a glow (its child 0), a ball
        /// image and a tick sound.</summary>
        static void RewardSpinner()
        {
            var spinner = DialogRoot<DialogSpinner>("RewardSpinner");
            for (int i = 0; i < 6; i++)
            {
                var item = Kit.Add<SpinnerItem>(spinner.transform.GetChild(0), "Slot" + i);
                item.itemBall.AddComponent<Image>();
                item.gameObject.AddComponent<AudioSource>();
                spinner.spinnerItems.Add(item);
            }
        }

        static void DialogGiftBoxRewarded()
        {
            var dialog = DialogRoot<DialogGiftboxRewarded>("DialogGiftBoxRewarded");
            dialog.dialogTitle = Kit.Child(dialog.transform.GetChild(0), "Title", typeof(Text)).AddComponent<LocalizedMappingText>();
            Kit.Inspector(dialog.dialogTitle, "phraseName", "gift_boxes_count");
            dialog.textActionButton.gameObject.AddComponent<LeanLocalizedText>();
        }

        static void DialogBallRewarded2()
        {
            DialogRoot<DialogBallRewarded2>("DialogBallRewarded2");
        }

        /// <summary>The box's page: its texts and image, the list the ball prefab is copied into.</summary>
        static void GiftBoxDetailScene()
        {
            var page = Kit.Child(null, "GiftBoxDetailScene").AddComponent<global::GiftBoxDetailScene>();
            page.ballPrefab = Kit.Prefab(() => Kit.Child(null, "Ball", typeof(Image)));
            page.startupAnimController = Kit.Add<StartupAnimController>(page.transform, "StartupAnim");
            Kit.Fill(page);
        }
    }
}
