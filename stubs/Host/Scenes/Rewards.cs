// Part of the stand-in for the Unity player: the gift boxes: RewardSpinner, DialogGiftBoxRewarded, DialogBallRewarded2 and GiftBoxDetailScene.
namespace Host
{
    public static partial class Scenes
    {
        static void RewardSpinner() { }
        static void DialogGiftBoxRewarded() { }
        static void DialogBallRewarded2() { }
        static void GiftBoxDetailScene() { }
    }
}
