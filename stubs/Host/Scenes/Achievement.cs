// Part of the stand-in for the Unity player: the Achievement scene.
namespace Host
{
    public static partial class Scenes
    {
        static void Achievement() { }
    }
}
