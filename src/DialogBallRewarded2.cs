/*
 * Shows a rewarded ball: setData loads its preview sprite from Resources by icon name and sets its
 * name, and removeSelf unloads the dialog's own scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DialogBallRewarded2 : Dialog
{
    public Image ballImage;
    public Text ballName;

    public void setData(BallData ballData)
    {
        ballImage.sprite = Resources.Load<Sprite>("balls/preview/" + ballData.iconName);
        ballName.text = ballData.ballName;
    }

    protected override void removeSelf()
    {
        SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogBallRewarded2");
    }

}
