// Part of the stand-in for the Unity player: the scene stand-ins, one short builder a scene, registered under the scene's
// name. Each creates the root objects that its scene must hold, with their components and the children that the code
// finds by name or index; what happens then is the game's code.
using Lean.Localization;
using QuaroNor;
using QuaroNor.Parse;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Host
{
    public static partial class Scenes
    {
        public static void Register()
        {
            Scene("Loading", Loading);
            Scene("Songbook", Songbook);
            Scene("DailyReward", DailyReward);
            Scene("TwistTheme1", TwistTheme1);
            Scene("TwistTheme2", TwistTheme2);
            Scene("Summary", Summary);
            Scene("DialogDiamondRewarded", DialogDiamondRewarded);
            Scene("DialogLogin", DialogLogin);
            Scene("FirstLoginReward", FirstLoginReward);
            Scene("Leaderboard", Leaderboard);
            Scene("Dialog", Dialog);
            Scene("NewSongUnlocked", NewSongUnlocked);
            Scene("DialogUnlockSong", DialogUnlockSong);
            Scene("DialogSongRewarded", DialogSongRewarded);
            Scene("LoadingSong", LoadingSong);
            Scene("Shop", Shop);
            Scene("FreeShop", FreeShop);
            Scene("DiamondStore", DiamondStore);
            Scene("DialogBallRewarded", DialogBallRewarded);
            Scene("DialogConfirmBuyBall", DialogConfirmBuyBall);
            Scene("RewardSpinner", RewardSpinner);
            Scene("DialogGiftBoxRewarded", DialogGiftBoxRewarded);
            Scene("DialogBallRewarded2", DialogBallRewarded2);
            Scene("GiftBoxDetailScene", GiftBoxDetailScene);
            Scene("Achievement", Achievement);
            Scene("ChallengeScene", ChallengeScene);
            Scene("ChallengeLeaderboard", ChallengeLeaderboard);
            Scene("DialogDiamondRewarded2", DialogDiamondRewarded2);
            Scene("SettingScene", SettingScene);
            Scene("Credit", Credit);
            Scene("ExpansionSettings", ExpansionSettings);
            Engine.Prefabs["GameBackground"] = () => Kit.Prefab(GameBackground);
            Engine.Prefabs["FreeShopIntro"] = () => Kit.Prefab(FreeShopIntro);
            Engine.Prefabs["ComboHolder 2"] = () => Kit.Prefab(ComboHolder);
            Engine.Prefabs["Tutorial"] = () => Kit.Prefab(Tutorial);
            // The Summary's star burst and the trail behind its flying seeds.
            Engine.Prefabs["Light Emitter"] = () => Kit.Prefab(() => Kit.Child(null, "Light Emitter", typeof(ParticleSystem)));
            Engine.Prefabs["Trail"] = () => Kit.Prefab(() => Kit.Child(null, "Trail", typeof(TrailRenderer)));
            Engine.Prefabs["NewSongGlowSeed"] = () => Kit.Prefab(() => Kit.Child(null, "NewSongGlowSeed", typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(AutoRotate)));
        }

        /// <summary>Registers a scene stand-in; what it builds gets Unity's serialized defaults.</summary>
        static void Scene(string name, System.Action build)
        {
            Engine.Scenes[name] = () =>
            {
                build();
                foreach (GameObject root in SceneManager.GetSceneByName(name).GetRootGameObjects()) Kit.Defaults(root);
            };
        }

        /// <summary>The boot scene: the loading chain and the objects the code expects alive from the first frame.</summary>
        static void Loading()
        {
            Kit.Root<LoadingScene>("AppsFlyerTrackerCallbacks");
            Kit.Root<GameSystem>("GameSystem");
            Kit.Root<ParseCloud>("ParseCloud");
            Kit.Root<BackPressHandler>("BackPressHandler");
            Kit.Root<LeanLocalization>("LeanLocalization").gameObject.AddComponent<LeanLocalizationLoader>();
            Kit.Root<SoundManager>("SoundManager").gameObject.AddComponent<SongPreviewer>();
            Kit.Root<OneSignalInitalizer>("OneSignal");
        }
    }
}
