/*
 * Slides a UI element in from one canvas edge. Start records the element's layout position and
 * moves it one canvas width or height toward the side named by moveFrom. show and hide then tween
 * between those two points over 0.3 seconds.
 */
using DG.Tweening;
using UnityEngine;

public class StartupMoveAnim : StartupBaseAnim {
    public enum MoveDirection {
        Left,
        Right,
        Up,
        Down
    }

    public MoveDirection moveFrom;
    internal Vector2 startupPosition;
    internal Vector2 animatingPostion;
    private bool isInitialized;

    // Use this for initialization
    void Start() {
        startupPosition = transform.localPosition;
        Canvas canvas = GetComponentInParent<Canvas>();
        // For example, a canvas 1080 wide with a startup x of 0 and moveFrom Left gives an
        // off-screen x of -1080.
        Vector2 canvasSize = canvas.GetComponent<RectTransform>().sizeDelta;
        if (moveFrom == MoveDirection.Left) {
            animatingPostion = startupPosition + Vector2.left * canvasSize.x;
        }
        else if (moveFrom == MoveDirection.Right) {
            animatingPostion = startupPosition + Vector2.right * canvasSize.x;
        }
        else if (moveFrom == MoveDirection.Up) {
            animatingPostion = startupPosition + Vector2.up * canvasSize.y;
        }
        else if (moveFrom == MoveDirection.Down) {
            animatingPostion = startupPosition + Vector2.down * canvasSize.y;
        }

        transform.localPosition = animatingPostion;
        isInitialized = true;
    }

    public override void show(TweenCallback onComplete = null) {
        // Before Start has run, neither position is set yet, so show waits 0.1 seconds before
        // tweening.
        if (!isInitialized) {
            DOVirtual.DelayedCall(0.1f,
                () => { 
                    this.transform.DOLocalMove(startupPosition, 0.3f).OnComplete(onComplete);
                });
        }
        else {
            this.transform.DOLocalMove(startupPosition, 0.3f).OnComplete(onComplete);
        }
    }

    public override void hide(TweenCallback onComplete = null) {
        this.transform.DOLocalMove(animatingPostion, 0.3f).OnComplete(onComplete);
    }
}
