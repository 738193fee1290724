/*
 * Pulses a sun graphic on each PlayerJumpingEvent. emit grows the rings, sun and skyline effect
 * and brightens the sunlight over timeUp. When the first ring finishes, zoomIn shrinks everything
 * back over timeDown. All tweens share one id, so a new jump kills a pulse still running.
 */
using System.Collections.Generic;
using UnityEngine;
using TapBattle;
using DG.Tweening;
using UnityEngine.UI;
using QuaroNor.UI;

public class SunEmission : MonoBehaviour, EventListener<PlayerJumpingEvent>
{
    public List<Transform> emissions;
    public Transform sun;
    public Transform skylineEffect;
    public Image sunlight;

    public float timeUp = 0.15f;
    public float timeDown = 0.5f;

    public float scaleOfMin = 0.2f;
    public float scaleOfMax = 0.25f;

    public float minRange = 0.05f;
    public float maxRange = 0.15f;

    private int tweenId = 8102;

    public void emit()
    {
        DOTween.Kill(tweenId);
        for (int i = 0; i < emissions.Count; i++) {
            // Ring i grows to scaleOfMax + i * maxRange: with the defaults, 0.25, 0.4 and 0.55 for
            // rings 0 to 2.
            Tweener tween = emissions[i].DOScale(scaleOfMax + i * maxRange, timeUp).SetId(tweenId).SetEase(Ease.InQuad);
            // Only ring 0 triggers the shrink, so with an empty list zoomIn never runs.
            if (i == 0) tween.OnComplete(zoomIn);
        }
        // The sun grows to scaleOfMax / scaleOfMin, which is 0.25 / 0.2 = 1.25 with the defaults.
        sun.DOScale(scaleOfMax / scaleOfMin, timeUp).SetId(tweenId);
        skylineEffect.DOScale(1, timeUp).SetId(tweenId);
        sunlight.DOFade(1, timeUp).SetId(tweenId);
    }

    public void OnEvent(PlayerJumpingEvent newEvent)
    {
        emit();
    }

    void zoomIn() {
        for (int i = 0; i < emissions.Count; i++)
        {
            // Rings settle at scaleOfMin + i * minRange: with the defaults, 0.2, 0.25 and 0.3.
            emissions[i].DOScale(scaleOfMin + i * minRange, timeDown).SetId(tweenId);
        }
        sun.DOScale(1, timeDown).SetId(tweenId);
        skylineEffect.DOScale(0.7f, timeDown).SetId(tweenId);
        sunlight.DOFade(0.8f, timeDown).SetId(tweenId);
    }

    void OnEnable() {
        EventRegister.StartEventListener<PlayerJumpingEvent>(this);
    }

    void OnDisable() {
        EventRegister.StopEventListener<PlayerJumpingEvent>(this);
    }
}
