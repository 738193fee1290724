// Part of the stand-in for the Unity player: the GameBackground prefab under Resources/ (the sky behind every scene).
using QuaroNor;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static GameObject GameBackground() => Kit.Root<GradientController>("GameBackground").gameObject;
    }
}
