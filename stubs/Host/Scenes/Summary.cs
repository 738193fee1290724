// Part of the stand-in for the Unity player: the Summary scene (the end-of-song screen) and DialogDiamondRewarded.
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The end-of-song screen, loaded over the gameplay scene.</summary>
        static void Summary()
        {
            var summary = Kit.Child(null, "Summary", typeof(CanvasGroup)).AddComponent<global::QuaroNor.TwistTheBall.Summary>();
            Transform root = summary.transform;
            // Update hides "Root/state2/Button Share" every frame; state2 is the result state.
            summary.root = Kit.Child(root, "Root", typeof(RectTransform)).transform;
            summary.uiState1 = Kit.Child(summary.root, "state1");
            summary.uiState2 = Kit.Child(summary.root, "state2");
            Kit.Child(summary.uiState2.transform, "Button Share", typeof(Image), typeof(Button));
            // Three star slots; child 0 of each is the filled star, shown when earned.
            summary.starGroup = Kit.Child(root, "StarGroup").transform;
            for (int i = 0; i < 3; i++)
                Kit.Child(Kit.Child(summary.starGroup, "Star" + i, typeof(Image)).transform, "Filled", typeof(Image)).SetActive(false);
            summary.bannerNewScore = Kit.Child(root, "BannerNewScore", typeof(CanvasGroup));
            summary.bannerNewStar = Kit.Child(root, "BannerNewStar", typeof(CanvasGroup));
            summary.bottomBackgrounds = Kit.Child(root, "BottomBackgrounds", typeof(CanvasGroup));
            summary.bottomLineRef = Kit.Child(root, "BottomLineRef", typeof(RectTransform));
            summary.bottomLine = Kit.Child(root, "BottomLine", typeof(RectTransform));
            summary.bottom_line_ref_ads = Kit.Child(root, "BottomLineRefAds", typeof(RectTransform)).transform;
            // The reward counter "+n" and the diamond icon that flies to the total.
            summary.transformDiamondReward = Kit.Child(root, "DiamondReward", typeof(RectTransform), typeof(CanvasGroup)).transform;
            Kit.Child(summary.transformDiamondReward, "Text", typeof(Text));
            Kit.Child(summary.transformDiamondReward, "Icon", typeof(Image));
            // The header groups slide in through their first child; they hold the star and diamond totals.
            summary.avatarGroup = Group(root, "AvatarGroup");
            summary.transformTotalStars = Total<StarUIDirector>(summary.avatarGroup.transform.GetChild(0), "TotalStars");
            summary.userInfo = Kit.Add<UserInfoGroupDirector>(summary.avatarGroup.transform.GetChild(0), "UserInfo");
            summary.userInfo.avatarImage = Kit.Add<NetworkAvatar>(summary.userInfo.transform, "Avatar");
            summary.userInfo.displayNameDirector = Kit.Add<TextShrinkDirector>(summary.userInfo.transform, "DisplayName");
            summary.diamondGroup = Group(root, "DiamondGroup");
            summary.transformTotalDiamonds = Total<DiamondUIDirector>(summary.diamondGroup.transform.GetChild(0), "TotalDiamonds");
            // Restart is wired in code; Home and Double bonus are inspector OnClick targets.
            summary.btnRestart = Kit.Child(root, "BtnRestart", typeof(Image), typeof(Button)).transform;
            summary.buttonHome = Kit.Child(root, "ButtonHome", typeof(Image), typeof(Button)).transform;
            summary.buttonHome.GetComponent<Button>().onClick.AddListener(summary.onClickButtonHome);
            summary.btnDoubleBonus = Kit.Child(root, "BtnDoubleBonus", typeof(Image), typeof(Button));
            summary.btnDoubleBonus.GetComponent<Button>().onClick.AddListener(summary.onClickButtonDoubleBonus);
            // The revive countdown ring.
            summary.circleProgressBar = Kit.Add<CircleProgressBarSmooth>(root, "CircleProgressBar").gameObject;
            Kit.Fill(summary);
        }

        /// <summary>A total counter: its director, the "Icon" the flying seeds aim at, and the number.</summary>
        static Transform Total<T>(Transform parent, string name) where T : Component
        {
            Transform total = Kit.Add<T>(parent, name).transform;
            Kit.Child(total, "Icon", typeof(Image));
            Kit.Child(total, "Text", typeof(Text));
            return total;
        }

        /// <summary>The diamond reward popup: the backdrop Image on the root, the panel as child 0.</summary>
        static void DialogDiamondRewarded()
        {
            var dialog = DialogRoot<global::DialogDiamondRewarded>("DialogDiamondRewarded", false);
            Transform panel = dialog.transform.GetChild(0);
            dialog.content = Kit.Child(panel, "Content", typeof(RectTransform)).transform;
            dialog.rewardValue = Kit.Child(dialog.content, "RewardValue", typeof(Text)).GetComponent<Text>();
            dialog.textGotReward = Kit.Child(dialog.content, "TextGotReward", typeof(Text)).AddComponent<LocalizedMappingText>();
            Kit.Inspector(dialog.textGotReward, "phraseName", "you_got_reward");
            // The icons that fly to the diamond counter on close, each fading as it lands.
            dialog.diamondGroup = Kit.Child(dialog.content, "DiamondGroup", typeof(RectTransform)).transform;
            for (int i = 0; i < 3; i++) Kit.Child(dialog.diamondGroup, "Diamond" + i, typeof(Image));
            // The effect finds the holder of the flying counter copy by name.
            dialog.diamondHolder = Kit.Child(dialog.transform, "Diamond Holder", typeof(RectTransform)).transform;
            Kit.Fill(dialog);
        }
    }
}
