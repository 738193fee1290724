/*
 * Shows the challenge's remaining time on up to two labels and raises events as the challenge
 * nears its end. startCountDown takes the locally cached remaining seconds from ChallengeHelper
 * or, when that is zero, asks ParseClient and caches the reply. Either path runs the countDown
 * coroutine, which relabels once a second and triggers the warning and Ended events.
 */
using System.Collections;
using System.Collections.Generic;
using TapBattle;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeCountDown : MonoBehaviour
{
    public Text textCountDown;
    public Text textCountDown2;
    /// <summary>
    /// Both warning flags are set and never cleared here, so each warning fires at most once per
    /// component instance, even across restarts of the countdown.
    /// </summary>
    private bool calledEvent5Mins;
    private bool calledEvent2Mins;

    private void OnEnable()
    {
        startCountDown();
    }

    public void startCountDown()
    {
        // OnEnable and each ChallengeScene.updateUI start it: one countdown runs, not one per start.
        stopCountDown();
        long timeRemainSec = ChallengeHelper.getRemainingTimeSeconds();
        print("challenge remainingTime = " + timeRemainSec);
        if(timeRemainSec <= 0)
        { 
            ParseClient.getChallengeRemainingTime((long timeMs) =>
            {
                // The reply can arrive after this object is destroyed; Unity's overloaded null
                // check on the component stops the work on a dead one, whose gameObject would throw.
                if(this != null)
                {
                    if (timeMs <= 0)
                    {
                        // A reply of -1 is cached, triggers DisableChallenge and starts no
                        // countdown. Other values at or below zero fall through: -5000 gives
                        // countDown(-5), which triggers Ended at once.
                        if (timeMs == -1)
                        {
                            //ko co challenge tren cloud nua 
                            ChallengeHelper.cacheRemainingTimeSeconds(-1);
                            EventManager.TriggerEvent(new GameEvent("DisableChallenge"));
                            return;
                        }
                    }
                    else
                    {
                        // The reply is cached in seconds, so the next start counts down locally
                        // without a request.
                        ChallengeHelper.cacheRemainingTimeSeconds(timeMs / 1000);
                    }
                    print("getChallengeRemainingTime: timeMs = " + timeMs);
                    // An inactive object cannot run a coroutine; OnEnable starts the countdown again.
                    if (gameObject.activeInHierarchy)
                        StartCoroutine(countDown(timeMs/1000));
                }
                
            });
            return;
        }

        StartCoroutine(countDown(timeRemainSec));
    }

    public void stopCountDown()
    {
        StopAllCoroutines();
    }

    IEnumerator countDown(long seconds)
    {
        WaitForSeconds second = new WaitForSeconds(1);
        // Remaining time comes from real elapsed time, not from the number of ticks, so slow or
        // skipped frames don't make the display drift.
        float startTime = Time.realtimeSinceStartup;
        long remainingTime = seconds;
        while (remainingTime >= 0)
        {
            float endTime = Time.realtimeSinceStartup;
            float diff = endTime - startTime;
            remainingTime = seconds - (long)diff;
            // With 100 s left on the first tick, both warnings fire together, since each only
            // needs remainingTime above zero and at or under its limit.
            if (!calledEvent5Mins && remainingTime > 0 && remainingTime <= 300)
            {
                EventManager.TriggerEvent(new ChallengeEndingEvent(ChallengeEndingEventType.Remain5));
                calledEvent5Mins = true;
            }
            if (!calledEvent2Mins && remainingTime > 0 && remainingTime <= 120)
            {
                EventManager.TriggerEvent(new ChallengeEndingEvent(ChallengeEndingEventType.Remain2));
                calledEvent2Mins = true;
            }
            string remainingTimeString = ChallengeHelper.exchangeRemainingTime(remainingTime);
            if (textCountDown != null && textCountDown.gameObject.activeInHierarchy)
            {
                textCountDown.text = remainingTimeString;
            }
            if (textCountDown2 != null && textCountDown2.gameObject.activeInHierarchy)
            {
                textCountDown2.text = remainingTimeString;
            }
            yield return second;
        }
        // Reached once remainingTime drops below zero, one tick after the labels show 0m : 0s.
        EventManager.TriggerEvent(new ChallengeEndingEvent(ChallengeEndingEventType.Ended));
    }
}
