/*
 * Displays one spinner slot: its reward data, its ball preview, a fading glow image and a tick
 * sound. DialogSpinner fills it with setData and moves the glow with setGlow and setGlowless.
 */
using DG.Tweening;
using QuaroNor;
using UnityEngine;
using UnityEngine.UI;

public class SpinnerItem : MonoBehaviour
{
    public const string TYPE_BALL = "ball";
    public const string TYPE_DIAMOND = "diamond";

	public Image imageGlow;
    public Text title;
    public Text value;
    public GameObject itemBall;

    internal SpinnerItemData data;

    void Start()
    {
        // disable glow image at start
        imageGlow.color = imageGlow.color.setAlpha(0);
        // The glow becomes active only once it is fully transparent, so later fades start from
        // invisible.
        imageGlow.gameObject.SetActive(true);
    }
	internal void setGlow(float time = 0)
	{
		// Killing with complete set to true first snaps any running fade to its end, so two fades
		// never compete on the image. A time of 0 applies the new alpha at once.
		DOTween.Kill(imageGlow, true);
        imageGlow.DOFade(1, time).SetEase(Ease.Linear);
	}
	public void setGlowless(float time = 0)
	{
		DOTween.Kill(imageGlow, true);
        imageGlow.DOFade(0, time).SetEase(Ease.Linear);
	}

    internal void setData(SpinnerItemData data)
    {
        this.data = data;
        // The ball is hidden first, so a diamond slot never shows a previous ball. Diamond slots
        // leave the text unchanged.
        itemBall.SetActive(false);

        if (data.type.Equals(TYPE_BALL))
        {
            BallData ballData = (BallData)data.value;
            itemBall.SetActive(true);
            title.text = ballData.ballName;

            itemBall.GetComponent<Image>().sprite = Resources.Load<Sprite>("balls/preview/" + ballData.iconName);
        }
        else if (data.type.Equals(TYPE_DIAMOND))
        {
        }
    }

    internal void playSound()
    {
        // Needs an AudioSource on the same GameObject.
        GetComponent<AudioSource>().Play();
    }
}
