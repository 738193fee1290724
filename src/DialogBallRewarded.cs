/*
 * Shows a popup for a ball reward. Its content stays hidden until the dialog appears, then grows
 * in from almost zero scale. setData fills in the ball's picture and name, and closing unloads the
 * popup's own scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class DialogBallRewarded : Dialog {

    public Image ballImage;
    public Text ballName;

    public Transform content;

	void Awake()
    {
        if (content != null)
        {
            content.gameObject.SetActive(false);
        }
    }

    protected override void onDialogAppeared()
    {
        if (content != null)
        {
            // Only the x scale is read, so the content grows back evenly to that size; for
            // example, 1 means 0.01 up to 1 over 0.2 s.
            float originalScale = content.localScale.x;
            DOVirtual.Float(0.01f, originalScale, 0.2f, (scale) =>
            {
                content.localScale = new UnityEngine.Vector3(scale, scale, scale);
            }).OnStart(() =>
            {
                content.gameObject.SetActive(true);
            });
        }
    }

    public void setData(BallData ballData)
    {
        ballImage.sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("balls/preview/" + ballData.iconName);
        ballName.text = ballData.ballName;
    }

    protected override void removeSelf()
    {
        SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogBallRewarded");
    }
}
