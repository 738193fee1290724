using System;
using UnityEngine;

namespace QuaroNor.UI {
    /// <summary>
    /// Turns a press on the left or right half of the screen into OnTouchLeft or OnTouchRight.
    /// GameManager switches it on when a run starts or resumes.
    /// </summary>
    public class InputTouch : MonoBehaviour {
        public static event Action OnTouchLeft;
        public static event Action OnTouchRight;

        bool listening;

        public void OnGameStarted() {
            listening = true;
        }

        public void OnGameContinue() {
            listening = true;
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
