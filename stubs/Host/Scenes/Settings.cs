// Part of the stand-in for the Unity player: the settings scenes: SettingScene, Credit and ExpansionSettings.
namespace Host
{
    public static partial class Scenes
    {
        static void SettingScene() { }
        static void Credit() { }
        static void ExpansionSettings() { }
    }
}
