// Part of the stand-in for the Unity player: the settings scenes: SettingScene, Credit and ExpansionSettings.
using System.Collections.Generic;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void SettingScene()
        {
            var scene = Kit.Child(null, "SettingScene", typeof(RectTransform)).AddComponent<global::QuaroNor.UI.SettingScene>();
            // Start hides three groups by path; the language list's parent slides in and out.
            Transform settings = Kit.Child(Kit.Child(scene.transform, "Root").transform, "Settings").transform;
            Kit.Child(settings, "Buttons");
            scene.languageSettingHorizView = Kit.Child(Kit.Child(settings, "Languages").transform, "HorizView").transform;
            Kit.Child(Kit.Child(settings, "Quality").transform, "Privacy");
            scene.buttonBack = Kit.Child(scene.transform, "buttonBack", typeof(Image), typeof(Button)).transform;
            scene.graphicValue = Kit.Child(settings, "graphicValue", typeof(Text), typeof(LocalizedMappingText)).GetComponent<Text>();
            // The title fades with the scene; the fades' chain needs at least one object.
            scene.sceneTitle = Kit.Child(scene.transform, "sceneTitle", typeof(Text), typeof(CanvasGroup)).GetComponent<Text>();
            scene.fadingObjects = new List<CanvasGroup> { scene.sceneTitle.GetComponent<CanvasGroup>() };
            scene.creditGroup = Kit.Child(scene.transform, "creditGroup", typeof(RectTransform), typeof(CanvasGroup)).transform;
            scene.creditGroup.gameObject.SetActive(false);
            scene.buttonSoundFx = Kit.Add<SoundfxSettingButton>(settings, "buttonSoundFx");
            scene.buttonMusic = Kit.Add<SoundfxSettingButton>(settings, "buttonMusic");
            scene.sliderLatencySetting = SliderTrack(settings, "sliderLatencySetting");
            scene.sliderGraphicSetting = SliderTrack(settings, "sliderGraphicSetting");
            Kit.Fill(scene);
            // The rows that slide out for the credits and back in.
            scene.flyingButtons = new List<FlyingButton> { new FlyingButton { buttons = new List<Transform> { scene.buttonSoundFx.transform, scene.buttonMusic.transform } } };
        }

        /// <summary>A settings slider 600 wide, its ends marked at either edge.</summary>
        static SettingSlider SliderTrack(Transform parent, string name)
        {
            var slider = Kit.Add<SettingSlider>(parent, name);
            slider.bg.sizeDelta = new Vector2(600, 40);
            slider.minPosition.localPosition = Vector3.left * 300;
            slider.maxPosition.localPosition = Vector3.right * 300;
            return slider;
        }

        static void Credit()
        {
            Kit.Root<CreditScene>("Credit");
        }

        static void ExpansionSettings()
        {
            var panel = Kit.Root<global::ExpansionSettings>("ExpansionSettings");
            panel.root.gameObject.AddComponent<CanvasGroup>();
            // Each control calls its handler with itself, as wired in the inspector; two sliders are in percent.
            void Wire(Slider s, System.Action<Slider> handler) => s.onValueChanged.AddListener(v => handler(s));
            Wire(panel.sliderHeadLength, panel.onHeadLengthChanged);
            Wire(panel.sliderTailLength, panel.onTailLengthChanged);
            Wire(panel.sliderDerementPerPlatformHead, panel.onDecrementPerPlatformHeadChanged);
            Wire(panel.sliderDecrementPerSecondHead, panel.onDecrementPerSecondHeadChanged);
            Wire(panel.sliderDerementPerPlatformTail, panel.onDecrementPerPlatformTailChanged);
            Wire(panel.sliderDecrementPerSecondTail, panel.onDecrementPerSecondTailChanged);
            Wire(panel.sliderBasicLength, panel.onBasicLengthChanged);
            Wire(panel.sliderSpeedOnJump, panel.onJumpSpeedChanged);
            Wire(panel.sliderBallSize, panel.onBallSizeChanged);
            panel.sliderSpeedOnJump.maxValue = panel.sliderBallSize.maxValue = 100;
            void Flag(Toggle t, System.Action<Toggle> handler) => t.onValueChanged.AddListener(on => handler(t));
            Flag(panel.togglePerfectPointAnim, panel.onTogglePerfectPointAnim);
            Flag(panel.toggleBgLine, panel.onToggleBgLine);
            Flag(panel.toggleScoreGainEffect, panel.onToggleScoreGainEffect);
            Flag(panel.toggleJumpEffect, panel.onToggleJumpEffect);
            Flag(panel.toggleBallTrail, panel.onToggleBallTrail);
            Flag(panel.toggleMeteorCube, panel.onToggleMeteorCube);
            Flag(panel.toggleBgStarlight, panel.onToggleBgStarlight);
            foreach (Toggle t in new[] { panel.toggleDecrementByPlatformHead, panel.toggleDecrementByTimeHead, panel.toggleDecrementByPlatformTail, panel.toggleDecrementByTimeTail })
                t.onValueChanged.AddListener(on => panel.onToggleExpansionDecrement());
            panel.dropdownDeltaTime.onValueChanged.AddListener(i => panel.onDeltaTimeChanged());
        }
    }
}
