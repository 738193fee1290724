// Part of the stand-in for the Unity player: the GameBackground prefab under Resources/ (the sky behind every scene).
using QuaroNor;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static GameObject GameBackground()
        {
            var background = Kit.Root<GradientController>("GameBackground");
            // A meteor flies by moving its trail, child 0.
            Kit.Child(background.meteorPrefab.transform, "Trail");
            return background.gameObject;
        }
    }
}
