/*
 * Plays two lists of startup animations in turn: appearing runs the first list and then the
 * second, and disappearing runs the second list and then the first.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class StartupAnimController : MonoBehaviour {
    public List<StartupBaseAnim> firstStartupAnim;
    public List<StartupBaseAnim> secondStartupAnim;

    /// <summary>
    /// Starts every animation in the list at once and gives callback only to the last one, so the
    /// chain moves on when that item's tween ends, not the longest one; a null or empty list calls
    /// callback right away.
    /// </summary>
    void doAction(bool isActionShow, List<StartupBaseAnim> list, TweenCallback callback) {
        if (list == null || list.Count == 0) {
            if (callback != null) {
                callback();
            }
        } else {
            for (int i = 0; i < list.Count; i++) {
                var startupAnim = list[i];
                if (i == list.Count - 1) {
                    if (isActionShow) {
                        startupAnim.show(callback);
                    } else {
                        startupAnim.hide(callback);
                    }
                } else {
                    if (isActionShow) {
                        startupAnim.show();
                    } else {
                        startupAnim.hide();
                    }
                }
            }
        }
    }

    public void doAppear(TweenCallback onComplete = null) {
        doAction(true, firstStartupAnim, () => {
            doAction(true, secondStartupAnim, onComplete);
        });
    }

    internal void doDisappear(TweenCallback onComplete = null) {
        doAction(false, secondStartupAnim, () => {
            doAction(false, firstStartupAnim, onComplete);
        });
    }
}
