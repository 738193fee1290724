/*
 * Base for startup animations; the default show and hide do nothing and never call onComplete.
 */
using DG.Tweening;
using UnityEngine;

public class StartupBaseAnim : MonoBehaviour {
    public virtual void show(TweenCallback onComplete = null) {
    }

    public virtual void hide(TweenCallback onComplete = null) {
    }
}
