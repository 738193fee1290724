/*
 * Sets up theme one's scene when it loads, then recolours it in response to game and combo events.
 * Awake hands the theme's sky and colour lists to GradientController first. It then keeps or
 * destroys the background lines and cube particles based on GameSystem.graphicLevel and the bgLine
 * setting. GameEvent names switch between in-game and result colours, and ComboGainEvent counts
 * pick combo colours. Both listeners are registered only while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

using TapBattle;
namespace QuaroNor
{
    public class Theme1Director : MonoBehaviour, EventListener<GameEvent>, EventListener<ComboGainEvent>
    {

        public GameObject bgLineGroup;

        public ParticleSystem cubeParticle;

        public  SkyBackground outGameSkyColor;
        public List<ColorPack> runtimeColors;
        public List<ColorPack> comboColors;

        // Use this for initialization
        void Awake()
        {
            // Hands this theme's colours over first, because every later GradientController call
            // in this class comes after it.
            GradientController.instance.setupForTheme(outGameSkyColor, runtimeColors, comboColors);

            // The lines survive only at graphicLevel 1 or higher with bgLine on; otherwise the
            // whole group is destroyed rather than hidden.
            if (GameSystem.graphicLevel < 1 || !GameSystem.instance.bgLine)
            {
                Destroy(bgLineGroup);
            } else
            {
                bgLineGroup.SetActive(true);
            }

            // Cube particles need graphicLevel 2 or higher; once they are destroyed, the null
            // checks in OnEvent stop Play from being called.
            if(GameSystem.graphicLevel < 2)
            {
                Destroy(cubeParticle.gameObject);
            } else
            {
                cubeParticle.gameObject.SetActive(true);
            }

            GradientController.instance.switchToColorInGame();
        }

        public void OnEvent(GameEvent newEvent)
        {
            if (newEvent.EventName.Equals("GameComplete")
                || newEvent.EventName.Equals("GameOver"))
            {
                GradientController.instance.switchToColorSceneResult();

            }else if(newEvent.EventName.Equals("GameContinue"))
            {
                GradientController.instance.switchToColorInGame();
				if (cubeParticle != null) {
					cubeParticle.Play ();
				}
            }
            else if (newEvent.EventName.Equals("GameRestart"))
            {
                GradientController.instance.switchToColorInGame();
				if (cubeParticle != null) {
					cubeParticle.Play ();
				}
            }
        }

        public void OnEvent(ComboGainEvent newEvent)
        {
            // A combo of 0 restores the runtime colours; any other combo n picks combo colour n -
            // 1, so combo 1 uses index 0.
            if (newEvent.combo == 0)
            {
                GradientController.instance.resetToRuntimeColor();
            }
            else
            {
                GradientController.instance.switchToComboColor(newEvent.combo - 1);
            }
        }

        void OnEnable()
        {
            EventRegister.StartEventListener<GameEvent>(this);
            EventRegister.StartEventListener<ComboGainEvent>(this);
        }

        void OnDisable()
        {
            EventRegister.StopEventListener<GameEvent>(this);
            EventRegister.StopEventListener<ComboGainEvent>(this);
        }
    }
}
