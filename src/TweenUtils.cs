/*
 * Staggered tweens over a list of GameObjects. Each object starts 0.15 seconds after the previous
 * one and is activated when its own tween starts. A shared counter runs the callback once every
 * tween has completed; with an empty list, the callback never runs.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TweenUtils {
    private static float timeEffect = 0.3f;
    private static float timeDelay = 0.15f;

    /// <summary>
    /// From(true) treats amount as relative to the current scale. With a scale of 1 and amount 0.5,
    /// from true starts at 1.5 and returns to 1, while from false ends at 1.5. The third object (i
    /// = 2) starts after 0.3 seconds.
    /// </summary>
    public static void scaleObjects(List<GameObject> objects, float amount, Ease easing, bool from,
        TweenCallback callback = null) {
        var count = 0;
        for (var i = 0; i < objects.Count; i++) {
            var obj = objects[i];
            Tweener tween = null;
            tween = obj.transform.DOScale(amount, timeEffect)
                .SetDelay(i * timeDelay)
                .SetEase(easing)
                .OnStart(() => { obj.SetActive(true); })
                .OnComplete(() => {
                    count += 1;
                    if (count == objects.Count) {
                        if (callback != null) {
                            callback();
                        }
                    }
                });
            if (from) {
                tween.From(true);
            }
            else {
                tween.SetRelative();
            }
        }
    }

    /// <summary>
    /// Moves local x the same way: distance 200 with from true starts each object 200 units to the
    /// right and slides it back.
    /// </summary>
    public static void moveObjects(List<GameObject> objects, float distance, Ease easing, bool from,
        TweenCallback callback = null) {
        var count = 0;
        for (var i = 0; i < objects.Count; i++) {
            var obj = objects[i];
            Tweener tween = null;
            tween = obj.transform.DOLocalMoveX(distance, timeEffect)
                .SetDelay(i * timeDelay)
                .SetEase(easing)
                .OnStart(() => { obj.SetActive(true); })
                .OnComplete(() => {
                    count += 1;
                    if (count == objects.Count) {
                        if (callback != null) {
                            callback();
                        }
                    }
                });
            if (from) {
                tween.From(true);
            }
            else {
                tween.SetRelative();
            }
        }
    }
}
