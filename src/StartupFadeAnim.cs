/*
 * Fades the CanvasGroup from transparent, set in Awake, to opaque over 0.3 seconds on show, and
 * back to transparent on hide.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class StartupFadeAnim : StartupBaseAnim {
    private void Awake() {
        this.GetComponent<CanvasGroup>().alpha = 0;
    }

    public override void show(TweenCallback onComplete = null) {
        this.GetComponent<CanvasGroup>().DOFade(1, 0.3f).OnComplete(onComplete);
    }

    public override void hide(TweenCallback onComplete = null) {
        this.GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(onComplete);
    }
}
