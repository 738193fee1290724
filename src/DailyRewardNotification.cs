/*
 * Shows a badge with the number of unclaimed daily rewards, reached through a static instance that
 * Start records before hiding the badge. updateUI either shrinks and hides the badge when the
 * count is zero or shows the count. zoomIn uses its result to pop the badge in from near-zero
 * scale.
 */
using DG.Tweening;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardNotification : MonoBehaviour {

    static DailyRewardNotification instance;

    void Start() {
        instance = this;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true only when the badge exists and the count is non-zero. With no live instance it
    /// does nothing and returns false.
    /// </summary>
    public static bool updateUI() {
        if (instance != null && instance.gameObject != null) {
            int unclaimedReward = DailyRewardScene.countUnclaimedReward();

            if (unclaimedReward == 0) {
                instance.transform.localScale = Vector3.one;
                instance.transform.DOScale(0.01f, 0.3f)
                .SetEase(Ease.InBack)
                .OnComplete(() => {
                    instance.gameObject.SetActive(false);
                });
                return false;
            } else {
                instance.gameObject.SetActive(true);
                instance.GetComponentInChildren<Text>().text = unclaimedReward.ToString();
                return true;
            }
        }

        return false;
    }

    public static void zoomIn() {
        if (updateUI()) {
            instance.gameObject.SetActive(true);
            instance.transform.localScale = Vector3.one * 0.01f;
            instance.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack);
        }
    }

    public static void setInvisible() {
        if (instance != null && instance.gameObject != null) {
            instance.gameObject.SetActive(false);
        }
    }

}
