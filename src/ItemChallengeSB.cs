/*
 * Shows a notification badge on a challenge item and runs a drifting glow-seed background. The
 * badge appears when the challenge time is up or the player has no record with a positive score1.
 * It also turns on when an Ended challenge event arrives. While enabled, the item spawns seeds in
 * waves that drift across bgEffect, fade out and destroy themselves.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using QuaroNor;
using QuaroNor.Parse;
using TapBattle;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ItemChallengeSB : MonoBehaviour, EventListener<ChallengeEndingEvent>
{
    public GameObject imageNotification;
    public RectTransform textRemainingGroup;
    public RectTransform bgEffect;

    void Start() {
        long remainingTime = ChallengeHelper.getRemainingTimeSeconds();
        bool hasRecord = false;
        if(ChallengeScene.challengeData != null && ChallengeScene.challengeData.myRecord != null
            && ChallengeScene.challengeData.myRecord.score1 > 0)
                hasRecord = true;
        
        imageNotification.SetActive(remainingTime <= 0 || !hasRecord);

        // Rebuilds the remaining-time layout at once, so its size is correct in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(textRemainingGroup);
    }

    private void OnEnable()
    {
        EventRegister.StartEventListener<ChallengeEndingEvent>(this);
        // Unity stops the coroutine when the object is disabled, so each enable starts a fresh
        // wave loop.
        StartCoroutine(showEffect());
    }

    private void OnDisable()
    {
        EventRegister.StopEventListener<ChallengeEndingEvent>(this);
    }

    public void OnEvent(ChallengeEndingEvent newEvent)
    {
        if (newEvent.eventType == ChallengeEndingEventType.Ended)
            imageNotification.SetActive(true);
    }

    IEnumerator showEffect()
    {
        int seedNumber = 3;
        var wait = new WaitForSeconds(2f);
        var prefab = Resources.Load("NewSongGlowSeed") as GameObject;
        while (true)
        {
            // All three seeds of a wave start together, but each waits its own random 0 to 2
            // seconds, so the spawns spread across the 2-second interval.
            for(int i = 0; i < seedNumber; i++){
                StartCoroutine(createSeed(prefab.transform));
            }
            yield return wait;
        }
    }

    IEnumerator createSeed(Transform prefab){
        yield return new WaitForSeconds(Random.Range(0f, 2f));
        var seed = Instantiate(prefab, bgEffect.transform);
        seed.localScale = Vector3.one * Random.Range(0.6f, 1f);
        seed.eulerAngles = Vector3.forward * Random.Range(-180f, 180f);
        seed.GetComponent<AutoRotate>().rotateVector = Vector3.forward * Random.Range(-40f, 40f);
        float travelTime = Random.Range(8f, 14f);

        var initPos = Vector2.zero;
        // Starts at the left edge of bgEffect, within 45% of its height from the centre line.
        initPos.x = -bgEffect.sizeDelta.x/2f;
        initPos.y = Random.Range(-0.45f, 0.45f) * bgEffect.sizeDelta.y;
        seed.localPosition = initPos;

        // The move is relative: with a width of 400, a seed moves from x = -200 by 360 to 420
        // units, ending between 160 and 220.
        seed.DOLocalMoveX(Random.Range(0.9f, 1.05f) * bgEffect.sizeDelta.x, travelTime)
            .SetEase(Ease.OutQuad).SetRelative();

        // The fade starts 2.1 s before the travel time ends and lasts 2 s, so the seed is
        // destroyed just before the move ends. For example, a travel time of 10 gives a fade from
        // 7.9 s to 9.9 s.
        seed.GetComponent<Image>().DOFade(0f, 2f).SetDelay(travelTime-2.1f)
                .OnComplete(()=>Destroy(seed.gameObject));
    }
}
