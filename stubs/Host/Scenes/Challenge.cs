// Part of the stand-in for the Unity player: the challenge scenes: ChallengeScene, ChallengeLeaderboard and DialogDiamondRewarded2.
namespace Host
{
    public static partial class Scenes
    {
        static void ChallengeScene() { }
        static void ChallengeLeaderboard() { }
        static void DialogDiamondRewarded2() { }
    }
}
