// Part of the stand-in for the Unity player: the Achievement scene (the achievement list) with its row prefab.
using Lean.Localization;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void Achievement()
        {
            var scene = Kit.Child(null, "Achievement", typeof(RectTransform)).AddComponent<AchievementScene>();
            // The rows sit in verticleGroup, inside a scroll view; the connect row (with its two service icons) comes first.
            Transform scroll = Kit.Child(scene.transform, "ScrollView", typeof(RectTransform), typeof(ScrollRect)).transform;
            scene.verticleGroup = Kit.Child(scroll, "VerticleGroup", typeof(RectTransform), typeof(CanvasGroup), typeof(VerticalLayoutGroup)).transform;
            scene.itemConnectGpgs = Kit.Child(scene.verticleGroup, "ItemConnectGpgs", typeof(RectTransform));
            Transform icon = Kit.Child(scene.itemConnectGpgs.transform, "Icon").transform;
            Kit.Child(icon, "GameServices");
            Kit.Child(icon, "GameCenter");
            Kit.Child(scene.itemConnectGpgs.transform, "Title", typeof(Text));
            scene.itemPrefab = Kit.Prefab(AchievementRow);
            Kit.Fill(scene);
        }

        /// <summary>A row: the claim button is also the progress fill, its label turns to "Claim" once its phrase is
        /// enabled; the reward badge holds the diamond that flies; the lock and claimed icons start hidden.</summary>
        static GameObject AchievementRow()
        {
            var row = Kit.Child(null, "ItemAchievement", typeof(RectTransform)).AddComponent<AchievementItem>();
            row.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 150); // the screen divides by a row's height
            row.buttonClaim = Kit.Child(row.transform, "ButtonClaim", typeof(Image), typeof(Button));
            row.progressFill = row.buttonClaim.GetComponent<Image>();
            row.buttonClaim.GetComponent<Button>().onClick.AddListener(row.claimReward);
            row.buttonLabel = Kit.Child(row.buttonClaim.transform, "Text", typeof(Text)).GetComponent<Text>();
            var claim = Kit.Inspector(row.buttonLabel.gameObject.AddComponent<LeanLocalizedTextArgs>(), "phraseName", "claim");
            claim.enabled = false;
            Transform reward = Kit.Child(row.transform, "DiamondReward").transform;
            row.iconDiamondReward = Kit.Child(reward, "Icon", typeof(Image));
            row.textDiamondReward = Kit.Child(reward, "Text", typeof(Text)).GetComponent<Text>();
            Kit.Fill(row);
            row.iconLock.SetActive(false);
            row.claimedIcon.SetActive(false);
            return row.gameObject;
        }
    }
}
