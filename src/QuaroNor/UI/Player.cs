using System;
using DG.Tweening;
using TapBattle;
using UnityEngine;

namespace QuaroNor.UI {
    /// <summary>
    /// The ball. It hangs 3 units below the tube axis under transformParent, the rig that moves
    /// forward and turns to the lanes, and tells GameManager when a jump starts (onJump) and ends
    /// (dlg_onJumpDone, true when it landed on a platform). A tap hops it to the next platform's
    /// lane; with no platform under it the ball falls and the game is over.
    /// </summary>
    public class Player : MonoBehaviour {
        // Diameter of the ball at scale 1.
        const float BALL_DIAMETER = 1f;
        // A lane is this many degrees around the tube, as GameManager turns the platforms.
        const float LANE_ANGLE = 45f;
        // How high a hop and a drop go, toward the tube axis.
        const float JUMP_HEIGHT = 1f;
        // Platforms are looked for this far below the ball, as GameManager does.
        const float PLATFORM_RAY_LENGTH = 10f;
        // Units per second squared of a falling ball.
        const float FALL_ACCELERATION = 30f;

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

        GameManager gameManager;
        int lane;
        bool jumping, falling;
        float jumpElapsed, jumpFromAngle, fallSpeed;

        static void Log(object message) {
            Utils.Log("Player", message);
        }

        void Awake() {
            captureStart();
        }

        // The chosen ball's model, or the one tried from the shop, sits in the bouncing holder.
        void Start() {
            BallData ball = BallHelper.getBallById(GameManager.testBall ? GameManager.testBallID : BallHelper.getCurrentBallId());
            GameObject model = ball == null ? null : Resources.Load("Balls/" + ball.prefabName) as GameObject;
            if (model != null) {
                Log("ball " + ball.prefabName);
                Instantiate(model, transform.GetChild(0).GetChild(0), false);
            }
        }

        void OnEnable() {
            InputTouch.OnTouchLeft += onTouchLeft;
            InputTouch.OnTouchRight += onTouchRight;
        }

        void OnDisable() {
            InputTouch.OnTouchLeft -= onTouchLeft;
            InputTouch.OnTouchRight -= onTouchRight;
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

        GameManager getGameManager() {
            if (gameManager == null) {
                gameManager = FindObjectOfType<GameManager>();
            }
            return gameManager;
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

        // Restart and continue come through here, after GameManager has turned the rig back to
        // lane 0, so taps are allowed again.
        public void setStartPosition() {
            captureStart();
            DOTween.Kill(transform);
            transform.localPosition = originalPosition;
            touchLocked = false;
            jumping = false;
            falling = false;
            lane = 0;
        }

        public void moveDownOnStart() {
            moveDown(() => {
                // Nothing else starts a new run: the rig moves once GameManager starts the game.
                getGameManager().startGame();
                isStarted = true;
                EventManager.TriggerEvent(new GameEvent(GameEvent.EVENT_PLAYER_START_RUNNING));
            });
        }

        // onDone starts the run again.
        public void moveDownOnContinue(Action onDone) {
            moveDown(onDone);
        }

        // The ball drops from a hop's height onto the platform under it.
        void moveDown(Action onDone) {
            DOTween.Kill(transform);
            transform.localPosition = originalPosition;
            transform.DOLocalMoveY(originalPosition.y + JUMP_HEIGHT, animationTime).From().SetEase(Ease.InQuad).OnComplete(() => {
                if (onDone != null) {
                    onDone();
                }
            });
        }

        // Summary's buttons come here; GameManager and the theme directors act on the event.
        public void RestartPlayerFromContinue(bool restart) {
            isStarted = false;
            touchLocked = false;
            jumping = false;
            falling = false;
            EventManager.TriggerEvent(new GameEvent(restart ? GameEvent.EVENT_GAMERESTART : GameEvent.EVENT_GAMECONTINUE));
        }

        // The ball grows in from nothing.
        public void fadeIn() {
            Transform ball = transform.GetChild(0);
            ball.localScale = Vector3.zero;
            ball.DOScale(1, 0.3f);
        }

        // Autoplay's tap.
        public void MoveLeft() {
            onTap(-1);
        }

        void onTouchLeft() {
            onTap(-1);
        }

        void onTouchRight() {
            onTap(1);
        }

        // With freePlay (always set by GameManager) any tap hops to the next platform's lane;
        // otherwise the tapped side picks the lane.
        void onTap(int side) {
            if (!isStarted || !GameManager.isPlaying || touchLocked || jumping || falling) {
                return;
            }
            int targetLane = freePlay ? nextPlatformLane() : lane + side;
            // GameManager judges the jump where it starts: the platform under the ball and its z.
            if (onJump != null) {
                onJump(targetLane - lane);
            }
            // After onJump, which sets the combo that the point adds.
            getGameManager().canvasManager.Add1Point();
            jumping = true;
            jumpElapsed = 0;
            jumpFromAngle = lane * LANE_ANGLE;
            lane = targetLane;
        }

        // The lane of the platform after the one rolled on; the own lane while it is not spawned.
        int nextPlatformLane() {
            GameManager gm = getGameManager();
            PlatformData next;
            return gm.platformNoteMapping.TryGetValue(gm.platformRollingOn + 1, out next) ? next.distanceChannel : lane;
        }

        void Update() {
            if (falling) {
                fallSpeed += FALL_ACCELERATION * Time.deltaTime;
                transform.localPosition += Vector3.down * fallSpeed * Time.deltaTime;
            } else if (jumping) {
                updateJump();
            } else if (isStarted && GameManager.isPlaying && !isOverPlatform()) {
                fall();
            }
        }

        // The rig turns to the target lane while the ball hops up and back down.
        void updateJump() {
            jumpElapsed += Time.deltaTime;
            float t = Mathf.Clamp01(jumpElapsed / animationTime);
            transformParent.eulerAngles = Vector3.forward * Mathf.Lerp(jumpFromAngle, lane * LANE_ANGLE, t);
            transform.localPosition = originalPosition + Vector3.up * (JUMP_HEIGHT * 4 * t * (1 - t));
            if (GameManager.isPlaying) {
                transformParent.Translate(Vector3.forward * GameManager.gameSpeed * additionalSpeedOnJump / 100 * Time.deltaTime);
            }
            if (t < 1) {
                return;
            }
            jumping = false;
            // A run that ended during the hop is not judged any more.
            if (GameManager.isPlaying && dlg_onJumpDone != null && !dlg_onJumpDone()) {
                fall();
            }
        }

        bool isOverPlatform() {
            foreach (RaycastHit hit in Physics.RaycastAll(transform.position, transform.TransformDirection(Vector3.down), PLATFORM_RAY_LENGTH)) {
                if (hit.transform.name.Equals("Cube0") || hit.transform.name.Equals("Cube1")) {
                    return true;
                }
            }
            return false;
        }

        // Nothing else ends a run that misses a platform; the flag keeps it to one game over.
        void fall() {
            if (falling) {
                return;
            }
            falling = true;
            fallSpeed = 0;
            Log("fall at z = " + transform.position.z);
            EventManager.TriggerEvent(new GameEvent(GameEvent.EVENT_GAMEOVER));
        }
    }
}
