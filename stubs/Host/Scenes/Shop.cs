// Part of the stand-in for the Unity player: the shops: Shop (balls), FreeShop, DiamondStore, DialogBallRewarded and DialogConfirmBuyBall.
namespace Host
{
    public static partial class Scenes
    {
        static void Shop() { }
        static void FreeShop() { }
        static void DiamondStore() { }
        static void DialogBallRewarded() { }
        static void DialogConfirmBuyBall() { }
    }
}
