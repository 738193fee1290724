// Part of the stand-in for the Unity player: the Songbook scene (the song list), with its row and card prefabs.
using Lean.Localization;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void Songbook()
        {
            var book = new GameObject("Songbook").AddComponent<global::QuaroNor.UI.Songbook>();
            Transform root = book.transform;
            // The list: rows sit in verticleGroup, whose parent (the viewport) slides in and out.
            Transform viewport = Kit.Child(root, "Viewport", typeof(RectTransform), typeof(ScrollRect)).transform;
            book.verticleGroup = Kit.Child(viewport, "VerticleGroup", typeof(RectTransform), typeof(CanvasGroup)).transform;
            viewport.GetComponent<ScrollRect>().onValueChanged.AddListener(v => book.SendMessage("onScrollListener", v));
            foreach (string item in new[] { "itemLogin", "itemRate", "itemChallengeTop", "itemChallenge" })
                typeof(global::QuaroNor.UI.Songbook).GetField(item).SetValue(book, Kit.Child(book.verticleGroup, item));
            // The challenge entries: badge, remaining-time group and the background the glow seeds cross.
            foreach (GameObject entry in new[] { book.itemChallengeTop, book.itemChallenge }) Kit.Fill(entry.AddComponent<ItemChallengeSB>());
            // The endless row (its best-score text), a fixed row of the list.
            Kit.Add<SongHolderEndless>(book.verticleGroup, "ItemEndless");
            book.firstItemSong = SongRow(book.verticleGroup, "FirstItemSong").gameObject;
            book.firstItemSong.SetActive(false);
            book.prefabItemSong = Kit.Prefab(() => SongRow(null, "ItemSong").gameObject);
            book.lastItem = Kit.Child(book.verticleGroup, "LastItem").transform;
            // The header and footer groups are animated through their first child.
            book.avatarGroup = Group(root, "AvatarGroup");
            book.diamondGroup = Group(root, "DiamondGroup");
            Kit.Add<QuaroNor.UI.DiamondUIDirector>(book.diamondGroup.transform.GetChild(0), "Diamonds").gameObject.AddComponent<Text>();
            // The counter's "Icon": where rewarded diamonds fly to.
            Kit.Child(book.diamondGroup.transform.GetChild(0).Find("Diamonds"), "Icon", typeof(Image));
            // Found by name: flying diamonds and the counter's stand-in copy are moved into it.
            Kit.Child(root, "Diamond Holder", typeof(RectTransform));
            Kit.Add<StarUIDirector>(book.avatarGroup.transform.GetChild(0), "Stars").gameObject.AddComponent<Text>();
            book.footerGroup = Group(root, "FooterGroup");
            Kit.Child(book.footerGroup.transform.GetChild(0), "FreeShop", typeof(Image), typeof(Button));
            // The achievement button's badge: the count of unclaimed rewards in its child Text. Outside the footer, which
            // is hidden while the achievement list is open and a claim there refreshes the badge.
            Transform achievementButton = Kit.Child(root, "ButtonAchievement", typeof(Image), typeof(Button)).transform;
            Kit.Child(Kit.Child(achievementButton, "Notification", typeof(Image), typeof(AchievementNotification)).transform, "Text", typeof(Text));
            // The daily reward button's badge, active at load: its Start registers it, then hides it.
            Kit.Child(Kit.Child(book.footerGroup.transform.GetChild(0), "DailyRewardBadge", typeof(DailyRewardNotification)).transform, "Text", typeof(Text));
            book.giftBoxButton = Kit.Add<GiftBoxButton>(root, "GiftBoxButton").gameObject.AddComponent<CanvasGroup>();
            Kit.Child(null, "Menu Songbook"); // the menu canvas the daily reward's flight is measured in
            book.userInfo = Kit.Add<UserInfoGroupDirector>(book.avatarGroup.transform.GetChild(0), "UserInfo");
            book.userInfo.avatarImage = Kit.Add<NetworkAvatar>(book.userInfo.transform, "Avatar");
            book.userInfo.displayNameDirector = Kit.Add<TextShrinkDirector>(book.userInfo.transform, "DisplayName");
            book.itemNextSong = Kit.Add<ItemNextSong>(root, "ItemNextSong");
            book.itemNextSong.disc.gameObject.AddComponent<CanvasGroup>();
            book.itemNextSong.buttonPlay.gameObject.AddComponent<CanvasGroup>();
            book.itemNextSong.discRotateOverTime = Kit.Add<AutoRotate>(book.itemNextSong.disc, "DiscRotate");
            Kit.Fill(book);
        }

        static GameObject Group(Transform parent, string name)
        {
            GameObject group = Kit.Child(parent, name);
            Kit.Child(group.transform, "Content", typeof(RectTransform));
            return group;
        }

        /// <summary>A song row: title, description, stars, play, lock, unlock and watch-ad buttons, preview ring.</summary>
        static SongHolder SongRow(Transform parent, string name) => SongRow(Kit.Add<SongHolder>(parent, name));

        /// <summary>Makes a holder (a SongHolder or a subclass, blank or filled) a song row.</summary>
        static T SongRow<T>(T row) where T : SongHolder
        {
            Kit.Fill(row);
            row.descriptionText = Kit.Child(row.transform, "Description", typeof(Text)).AddComponent<LocalizedMappingText>();
            Kit.Inspector(row.descriptionText, "phraseName", "stars_to_unlock");
            for (int i = 0; i < 3; i++) Kit.Child(row.starLevel, "Star" + i, typeof(Image));
            // The unlock button and the lock icon belong to the locked group, hidden once the song is open.
            row.btnUnlock.transform.SetParent(row.lockedGroup.transform, false);
            row.iconLock.transform.SetParent(row.lockedGroup.transform, false);
            row.btnUnlock.AddComponent<Image>();
            row.btnUnlock.AddComponent<Button>();
            Kit.Child(row.btnUnlock.transform, "Icon", typeof(Image));
            Kit.Inspector(Kit.Child(row.btnUnlock.transform, "Text", typeof(Text), typeof(LeanLocalizedText)).GetComponent<LeanLocalizedText>(), "phraseName", "unlock");
            row.previewProgress.AddComponent<Image>();
            row.buttonPlay.AddComponent<Button>().onClick.AddListener(row.onClickButtonPlay);
            row.discRotateOverTime = Kit.Add<AutoRotate>(row.transform, "Disc");
            // At rest a row is locked, not counting down, not new and not previewing: the code only switches these on.
            foreach (GameObject off in new[] { row.buttonPlay, row.starLevel.gameObject, row.textCountdown.gameObject, row.iconNew, row.previewProgress })
                off.SetActive(false);
            return row;
        }
    }
}
