using System;
using TapBattle;
using UnityEngine;

namespace QuaroNor.UI {
    /// <summary>
    /// Turns a press on the left or right half of the screen into OnTouchLeft or OnTouchRight.
    /// GameManager switches it on when a run starts or resumes; it is off once a run has ended, so
    /// a touch on the result screen does not start the run again behind it.
    /// </summary>
    public class InputTouch : MonoBehaviour, EventListener<GameEvent> {
        public static event Action OnTouchLeft;
        public static event Action OnTouchRight;

        bool listening;

        public void OnGameStarted() {
            listening = true;
        }

        public void OnGameContinue() {
            listening = true;
        }

        public void OnEvent(GameEvent newEvent) {
            if (newEvent.EventName.Equals(GameEvent.EVENT_GAMEOVER) || newEvent.EventName.Equals(GameEvent.EVENT_GAMECOMPLETE)) {
                listening = false;
            }
        }

        void OnEnable() {
            EventRegister.StartEventListener<GameEvent>(this);
        }

        void OnDisable() {
            EventRegister.StopEventListener<GameEvent>(this);
        }

        void Update() {
            if (!listening || !Input.GetMouseButtonDown(0)) {
                return;
            }
            if (Input.mousePosition.x < Screen.width / 2f) {
                if (OnTouchLeft != null) OnTouchLeft();
            } else {
                if (OnTouchRight != null) OnTouchRight();
            }
        }
    }
}
