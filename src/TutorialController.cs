/*
 * Shows a countdown overlay that drifts and grows for five seconds, then fades out and destroys
 * itself. initialize makes it invisible and starts the countdown and the motion; fadeIn must be
 * called separately to show it. After the count ends, it shows the "now" text unless
 * showCheeringText was called, and half a second later fadeOutNDestroy removes the object. Static
 * helpers keep a launched-tutorial flag in PlayerPrefs.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial controller.
/// </summary>
public class TutorialController : MonoBehaviour {
    public Text number;
    public GameObject coundDownGroup;
    public GameObject textNow;
    public Text title;
    public Text textIn;
    public Text textSecond;

    bool showCheering;

    public GameObject line;

    private int remainingSeconds = 3;

    public void initialize()
    {
        GetComponent<CanvasGroup>().alpha = 0;
        StartCoroutine(countDown());
        transform.DOLocalMove(new Vector3(90, -700), 5).SetEase(Ease.InQuad);
        transform.DOScale(1.6f, 5).SetEase(Ease.InQuad);
    }

    public void fadeIn()
    {
        GetComponent<CanvasGroup>().DOFade(1, 0.2f);
    }

    IEnumerator countDown()
    {
        while (remainingSeconds > 0)
        {
            yield return new WaitForSeconds(1);
            // The pre-decrement shows the new value, so the text reads 2, 1 and 0 after successive
            // seconds.
            number.text = (--remainingSeconds).ToString();
        }

        // After showCheeringText, the countdown group is left as that method set it.
        if (!showCheering)
        {
            coundDownGroup.SetActive(false);
            textNow.SetActive(true);
        }

        yield return new WaitForSeconds(0.5F);
        fadeOutNDestroy();
    }

    public void fadeOutNDestroy()
    {
        GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

    public static bool launchedTutorial()
    {
        // Any stored value other than 1, including the default 0, counts as not launched.
        return PlayerPrefs.GetInt ("launched_tutorial", 0) == 1;
    }

    public static void setLaunchedTutorial(bool isLaunched = true)
    {
        PlayerPrefs.SetInt ("launched_tutorial", isLaunched? 1 : 0 );
        PlayerPrefs.Save();
    }

    public void showCheeringText()
    {
        showCheering = true;
        title.text = "WELL DONE";
        textIn.text = " KEEP GOING";
        number.gameObject.SetActive(false);
        textSecond.gameObject.SetActive(false);
        line.SetActive(false);
    }

}
