/*
 * On show, scales the object from one hundredth of its size up to the scale it had in Awake with
 * an InOutBack ease; hide scales it back down. Each tween takes 0.3 seconds.
 */
using DG.Tweening;
using UnityEngine;

public class StartupZoomAnim : StartupBaseAnim {
    private Vector3 startupScale;

    private void Awake() {
        startupScale = transform.localScale;
        transform.localScale = Vector3.one * 0.01f;
    }

    public override void show(TweenCallback onComplete = null) {
        this.transform.DOScale(startupScale, 0.3f).SetEase(Ease.InOutBack).OnComplete(onComplete);
    }

    public override void hide(TweenCallback onComplete = null) {
        this.transform.DOScale(0.01f, 0.3f).SetEase(Ease.InOutBack).OnComplete(onComplete);
    }
}
