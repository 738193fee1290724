using System;
using TapBattle;
using UnityEngine;

namespace QuaroNor.UI {
    /// <summary>
    /// The ball. It hangs 3 units below the tube axis under transformParent, the rig that moves
    /// forward and turns to the lanes, and tells GameManager when a jump starts (onJump) and ends
    /// (dlg_onJumpDone, true when it landed on a platform). Moving, jumping and landing come with
    /// the gameplay issue; this holds the ball's state and settings.
    /// </summary>
    public class Player : MonoBehaviour {
        // Diameter of the ball at scale 1.
        const float BALL_DIAMETER = 1f;

        public Action<int> onJump;
        public Func<bool> dlg_onJumpDone;
        public bool freePlay;
        // Seconds per jump. An initializer, because GameManager.Awake reads it and may run before
        // this Awake.
        public float animationTime = GameManager.INCREASED_SPEED_STEP;
        public bool isStarted;
        public Transform transformParent;
        public Vector3 parentOriginalPos;
        public Vector3 originalPosition;
        // The ball's position in CanvasManager's seed group, where score seeds start.
        public Vector3 relativeBallPosition;
        // A trail may be switched on at the next perfect jump (Theme2Director).
        public bool enableTheme1BallTrail = true;

        bool startCaptured;
        bool touchLocked;
        float ballScale = 1f;
        // Debug tuning in percent: extra forward speed during a jump.
        float additionalSpeedOnJump;

        void Awake() {
            captureStart();
        }

        // The start spots are taken once, by whichever comes first: this Awake or GameManager's
        // call to setStartPosition from its own Awake.
        void captureStart() {
            if (startCaptured) {
                return;
            }
            startCaptured = true;
            if (transformParent == null) {
                transformParent = transform.parent;
            }
            originalPosition = transform.localPosition;
            if (transformParent != null) {
                parentOriginalPos = transformParent.position;
            }
        }

        public float getBallSize() {
            return BALL_DIAMETER * ballScale;
        }

        public void changeBallSize(float scale) {
            ballScale = scale;
            transform.localScale = Vector3.one * scale;
        }

        public void setAdditionalSpeedOnJump(float percent) {
            additionalSpeedOnJump = percent;
        }

        // A lap at speedPercent (1, 1.2, ...) runs that much faster over the same track, so each
        // jump takes that much less time and still spans the same distance.
        public void updateJumpingSpeed(float speedPercent) {
            animationTime = GameManager.INCREASED_SPEED_STEP / speedPercent;
        }

        // Taps are ignored from now until the next restart or continue (the ball rolls to the
        // finish).
        public void lockTouch() {
            touchLocked = true;
        }

        // Restart and continue come through here, so taps are allowed again.
        public void setStartPosition() {
            captureStart();
            transform.localPosition = originalPosition;
            touchLocked = false;
        }

        // The drop onto the start platform is not animated yet, so the run starts at once.
        public void moveDownOnStart() {
            FindObjectOfType<GameManager>().startGame();
            isStarted = true;
            EventManager.TriggerEvent(new GameEvent(GameEvent.EVENT_PLAYER_START_RUNNING));
        }

        // The drop onto the resume platform is not animated yet; onDone starts the run.
        public void moveDownOnContinue(Action onDone) {
            if (onDone != null) {
                onDone();
            }
        }

        // Summary's buttons come here; GameManager and the theme directors act on the event.
        public void RestartPlayerFromContinue(bool restart) {
            isStarted = false;
            touchLocked = false;
            EventManager.TriggerEvent(new GameEvent(restart ? GameEvent.EVENT_GAMERESTART : GameEvent.EVENT_GAMECONTINUE));
        }

        // The ball is never hidden yet; its fade-in comes with its look.
        public void fadeIn() {
        }

        // Autoplay's tap; the jump comes with the gameplay issue.
        public void MoveLeft() {
        }
    }
}
