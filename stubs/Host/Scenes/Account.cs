// Part of the stand-in for the Unity player: the sign-in scenes (DialogLogin, FirstLoginReward) and the song
// leaderboard (Leaderboard).
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void DialogLogin()
        {
            DialogRoot<DialogLoginScript>("DialogLogin");
        }

        static void FirstLoginReward()
        {
            var reward = DialogRoot<LoginRewardScene>("FirstLoginReward");
            // The icon's Image turns its Transform into a RectTransform: the field takes the new one.
            reward.diamondIcon = reward.diamondIcon.gameObject.AddComponent<Image>().transform;
            // The holder the diamond icon flies in, over every scene; its touch block stops taps meanwhile.
            Kit.Child(Kit.Child(null, "DiamondHolder").transform, "TouchBlock", typeof(Image));
        }

        /// <summary>The song leaderboard: three top slots (rank 1 to 3), the tab buttons, the row list holding the invite
        /// row, and the row prefab.</summary>
        static void Leaderboard()
        {
            var board = new GameObject("Leaderboard").AddComponent<LeaderboardScene>();
            Transform root = board.transform;
            board.top1 = TopPlayer(root, 1);
            board.top2 = TopPlayer(root, 2);
            board.top3 = TopPlayer(root, 3);
            board.buttonFriend = Tab(root, "ButtonFriend");
            board.buttonCountry = Tab(root, "ButtonCountry");
            board.buttonWorld = Tab(root, "ButtonWorld");
            board.countryFlag = Kit.Add<NetworkImage>(root, "CountryFlag");
            board.verticalLayout = Kit.Child(root, "VerticalLayout", typeof(RectTransform)).transform;
            board.itemInvite = Kit.Child(board.verticalLayout, "ItemInvite");
            board.itemPrefab = Kit.Prefab(() =>
            {
                var item = new GameObject("LeaderboardItem").AddComponent<LeaderboardItem>();
                item.userInfo = UserInfo(item.transform);
                Kit.Fill(item);
                item.focusBg.SetActive(false);
                return item.gameObject;
            }).GetComponent<LeaderboardItem>();
            Kit.Fill(board);
        }

        static TopPlayerItem TopPlayer(Transform parent, int rank)
        {
            var top = Kit.Child(parent, "Top" + rank).AddComponent<TopPlayerItem>();
            top.rank = rank;
            top.userInfo = UserInfo(top.transform);
            Kit.Fill(top);
            top.frameNoRank.AddComponent<Button>();
            return top;
        }

        static LeaderboardButton Tab(Transform parent, string name)
        {
            var tab = Kit.Child(parent, name, typeof(RectTransform)).AddComponent<LeaderboardButton>();
            Kit.Fill(tab);
            return tab;
        }

        static UserInfoGroupDirector UserInfo(Transform parent)
        {
            var info = Kit.Add<UserInfoGroupDirector>(parent, "UserInfo");
            info.avatarImage = Kit.Add<NetworkAvatar>(info.transform, "Avatar");
            info.displayNameDirector = Kit.Add<TextShrinkDirector>(info.transform, "DisplayName");
            return info;
        }
    }
}
