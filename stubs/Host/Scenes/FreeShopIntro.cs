// Part of the stand-in for the Unity player: the FreeShopIntro prefab under Resources/ (the overlay that points at the
// free shop button once).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static GameObject FreeShopIntro()
        {
            GameObject intro = Kit.Child(null, "FreeShopIntro", typeof(RectTransform));
            Kit.Child(intro.transform, "Touch", typeof(Image), typeof(TouchListener));
            Kit.Child(intro.transform, "IntroBg", typeof(Image), typeof(Button));
            return intro;
        }
    }
}
