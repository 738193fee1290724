// Part of the stand-in for the Unity player: the challenge scenes: ChallengeScene, ChallengeLeaderboard and DialogDiamondRewarded2.
using System.Linq;
using Lean.Localization;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The challenge screen: the countdown, three song rows for a running challenge and three for a finished
        /// one, the reward tier panel (five tiers), the claim panel, and a diamond counter whose "Icon" a replay's diamond
        /// flies from.</summary>
        static void ChallengeScene()
        {
            var scene = new GameObject("ChallengeScene").AddComponent<global::ChallengeScene>();
            Transform root = scene.transform;
            scene.remainingLabel = Kit.Child(root, "RemainingLabel", typeof(Text), typeof(LeanLocalizedText)).GetComponent<Text>();
            var countDown = Kit.Child(root, "RemainingValue", typeof(Text)).AddComponent<ChallengeCountDown>();
            scene.remainingValue = countDown.textCountDown = countDown.GetComponent<Text>();
            string[] rows = { "itemSongUnfinished1", "itemSongUnfinished2", "itemSongUnfinished3", "itemSongFinished1", "itemSongFinished2", "itemSongFinished3" };
            foreach (string row in rows)
            {
                var item = Kit.Add<ChallengeSongItem>(root, row);
                item.previewProgress.AddComponent<Image>();
                item.buttonPlay.AddComponent<Button>().onClick.AddListener(item.onClickButtonPlay);
                item.discRotateOverTime = Kit.Add<AutoRotate>(item.transform, "Disc");
                typeof(global::ChallengeScene).GetField(row).SetValue(scene, item);
            }
            scene.challengeRewardUI = Kit.Add<ChallengeRewardUI>(root, "ChallengeRewardUI");
            scene.challengeRewardUI.swipeDetector = Swipe(scene.challengeRewardUI.transform);
            scene.challengeRewardUI.gameObject.AddComponent<StartupBaseAnim>();
            for (int i = 0; i < 5; i++) Kit.Fill(Kit.Child(scene.challengeRewardUI.listItem, "Reward" + i, typeof(RectTransform)).AddComponent<ChallengeRewardItem>());
            // The claim panel shows the icon and the text colour of the tier won.
            scene.rewardClaimUI = Kit.Child(root, "RewardClaimUI", typeof(CanvasGroup)).AddComponent<RewardClaimUI>();
            scene.rewardClaimUI.itemContainer = Kit.Child(scene.rewardClaimUI.transform, "ItemContainer", typeof(RectTransform)).transform;
            scene.rewardClaimUI.swipeDetector = Swipe(scene.rewardClaimUI.transform);
            Kit.Fill(scene.rewardClaimUI);
            scene.rewardClaimUI.listRewardIcon = Enumerable.Range(0, 5).Select(i => Kit.Child(scene.rewardClaimUI.itemContainer, "RewardIcon" + i)).ToList();
            scene.rewardClaimUI.listTextValueColor = Enumerable.Repeat(Color.white, 5).ToList();
            Total<DiamondUIDirector>(root, "Diamonds");
            scene.startupAnimController = Kit.Add<StartupAnimController>(root, "StartupAnimController");
            Kit.Fill(scene);
        }

        /// <summary>A panel's swipe detector and the drag listener that feeds it.</summary>
        static SwipeDetector Swipe(Transform panel)
        {
            var swipe = Kit.Add<SwipeDetector>(panel, "SwipeDetector");
            swipe.dragListener = swipe.gameObject.AddComponent<UIDragNDropListener>();
            return swipe;
        }

        /// <summary>The challenge leaderboard: three top slots (rank 1 to 3), the row list holding the "more coming" text,
        /// and the row prefab, kept outside the list, which is cleared on each refresh.</summary>
        static void ChallengeLeaderboard()
        {
            var board = new GameObject("ChallengeLeaderboard").AddComponent<ChallengeLeaderboardScene>();
            Transform root = board.transform;
            board.top1 = ChallengeTop(root, 1);
            board.top2 = ChallengeTop(root, 2);
            board.top3 = ChallengeTop(root, 3);
            board.verticalLayout = Kit.Child(root, "VerticalLayout", typeof(RectTransform)).transform;
            board.textMoreComming = Kit.Child(board.verticalLayout, "TextMoreComming", typeof(Text));
            board.itemPrefab = Kit.Prefab(() =>
            {
                var item = new GameObject("ChallengeLeaderboardItem").AddComponent<ChallengeLeaderboardItem>();
                item.userInfo = UserInfo(item.transform);
                item.countryFlag = Kit.Add<NetworkImage>(item.transform, "CountryFlag");
                Kit.Fill(item);
                item.focusBg.SetActive(false);
                return item.gameObject;
            }).GetComponent<ChallengeLeaderboardItem>();
            Kit.Fill(board);
        }

        static ChallengeTopLeaderboardItem ChallengeTop(Transform parent, int rank)
        {
            var top = Kit.Child(parent, "Top" + rank).AddComponent<ChallengeTopLeaderboardItem>();
            top.rank = rank;
            top.userInfo = UserInfo(top.transform);
            top.flag = Kit.Add<NetworkImage>(top.transform, "Flag");
            Kit.Fill(top);
            top.frameNoRank.AddComponent<Button>();
            return top;
        }

        /// <summary>The challenge reward's diamond popup: backdrop and panel; the code sets its title and amount.</summary>
        static void DialogDiamondRewarded2()
        {
            DialogRoot<global::DialogDiamondRewarded2>("DialogDiamondRewarded2");
        }
    }
}
