/*
 * Runs a countdown from maxLevel to zero in whole seconds, driving a radial fill and a number
 * label; setProgress instead shows a fixed level. startCountDown resets the clock and stores a
 * callback that Update calls once when time runs out. Pause and resume only toggle started, so
 * elapsed time is kept, while stopCountDown also drops the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using QuaroNor;

public class CircleProgressBarSmooth : MonoBehaviour {

    public Text label;

    public Image bar;

    private int currentLevel;

    private int maxLevel = 10;

    private bool started = false;

    private float runningTime = 0;

    public AudioClip countingSound;


    // Use this for initialization
    void Start () {

	}

    public void setMaxLevel(int value)
    {
        Debug.Log("CircleProgressBarSmooth.setMaxLevel=" + value);
        maxLevel = value;
        label.text = maxLevel.ToString();
    }

    System.Action onComplete;
    public void startCountDown(System.Action onComplete)
    {
        started = true;
        runningTime = 0;
        currentLevel = maxLevel;
        label.text = currentLevel.ToString();
        this.onComplete = onComplete;
    }

    public void stopCountDown()
    {
        started = false;
        onComplete = null;
    }

    public void pauseCountDown()
    {
        started = false;
    }

    public void resumeCountDown()
    {
        started = true;
    }

    // Update is called once per frame
    void Update () {

        if(started)
        {
            // Unscaled time keeps the countdown running while Time.timeScale is zero.
            float deltaTime = Time.unscaledDeltaTime;
            runningTime += deltaTime;
            if (runningTime < maxLevel)
            {

                // Ticks when the remaining time reaches the next whole number. With maxLevel 10,
                // remaining time is 9 at 1.0 s, so the label goes to 9 and the sound plays. At
                // most one tick happens per frame.
                if ((maxLevel - runningTime) <= currentLevel - 1)
                {
                    currentLevel--;
                    label.text = currentLevel.ToString();

                    // sound
                    SoundManager.instance.playClip(countingSound);
                }

                float progress = 100 * (maxLevel-runningTime) / maxLevel;
                bar.fillAmount = progress / 100f;
            }
            else
            {
                started = false;
                if (onComplete != null)
                    onComplete();
            }


        }

    }

	public void setProgress(int level)
    {
        if (level < 0)
            level = 0;
        if (level > maxLevel)
            level = maxLevel;
        label.text = level.ToString();

        float progress = 100 * level / (float)maxLevel;
        bar.fillAmount = progress / 100f;
    }
}
