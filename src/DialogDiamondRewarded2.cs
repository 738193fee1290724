/*
 * Shows a diamond reward amount and title and closes through the Dialog base. A collecting
 * animation copies the diamond counter into the "Diamond Holder" object, flies this dialog's
 * diamond icons toward it and then restores the counter. closeDialog runs that animation only when
 * noEffect is false, and removeSelf unloads the scene only when noEffect is true.
 */
using QuaroNor;
using UnityEngine;
using UnityEngine.UI;
using QuaroNor.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class DialogDiamondRewarded2 : Dialog
{
    public Text textTitle;
    public Text rewardValue;
    public Transform diamondGroup;
    public Transform diamondHolder;
    public AudioClip claimAudio;
    public AudioClip gemsAudio;

    /// <summary>
    /// Starts true and is not changed in this class. So closing unloads the scene directly and
    /// skips the collecting animation.
    /// </summary>
    bool noEffect = true;

    public void setDiamondAmount(int numDiamonds)
    {
        rewardValue.text = "+" + numDiamonds;
    }

    public override void closeDialog(System.Action onComplete)
    {
        if (!noEffect)
        {
            runEffectCollecting();
        }

        base.closeDialog(() =>
        {
            if (onComplete != null)
                onComplete();
        });
    }
    protected override void removeSelf()
    {
        if (noEffect)
        {
            SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogDiamondRewarded2");
        }
    }
    public void runEffectCollecting()
    {
        runEffectCollectingDiamond();
    }

    internal void runEffectCollectingDiamond()
    {
        SoundManager.instance.playClip(claimAudio);

        GameObject originTarget = FindObjectOfType<DiamondUIDirector>().gameObject;
        Transform holder = GameObject.Find("Diamond Holder").transform;

        // The clone keeps the counter's world position. Its icon position, converted into holder
        // space, becomes the flight target.
        Transform targetTransform = GameObject.Instantiate(originTarget, holder, true).transform;
        Vector3 finalPos = targetTransform.Find("Icon").position;
        Vector3 localPos = holder.InverseTransformPoint(finalPos);

        targetTransform.GetComponentInChildren<Text>().text = originTarget.GetComponentInChildren<Text>().text;
        LayoutRebuilder.ForceRebuildLayoutImmediate(targetTransform.GetComponent<RectTransform>());

        // The real counter is hidden while the clone stands in. The diamond group moves under the
        // holder and keeps its world position.
        originTarget.SetActive(false);
        diamondGroup.SetParent(holder, true);

        float animTime = 0.4f;
        diamondGroup.DOScale(2, animTime);
        // First the group doubles in size and moves to the holder's origin over 0.4 seconds. Then
        // the icons fly one by one, last child first, each starting 0.2 seconds after the one
        // before.
        diamondGroup.DOLocalMove(Vector3.zero, animTime).OnComplete(() =>
        {

            float delay = 0;
            for (int i = diamondGroup.childCount - 1; i >= 0; i--)
            {
                int _i = i;
                Transform diamondIcon = diamondGroup.GetChild(i);
                delay += 0.2f;
                diamondIcon.DOScale(0.4f, animTime).SetDelay(delay).SetEase(Ease.InExpo);
                // The icons aim at half of localPos, while their parent group is at scale 2.
                diamondIcon.DOLocalMoveX(localPos.x / 2, animTime).SetDelay(delay).SetEase(Ease.Linear);
                diamondIcon.DOLocalMoveY(localPos.y / 2, animTime).SetDelay(delay).OnComplete(() =>
                {
                    diamondIcon.GetComponent<Image>().DOFade(0, 0.2f);

                    // Child 0 starts last, so its completion restores the real counter and
                    // destroys the clone and the group. The last child finishes first and
                    // refreshes the counters, plays the gems sound and unloads the scene. With one
                    // child, both happen in the same callback.
                    if (_i == 0)
                    {
                        originTarget.SetActive(true);
                        Destroy(targetTransform.gameObject);
                        Destroy(diamondGroup.gameObject);
                    }
                    if (_i == diamondGroup.childCount - 1)
                    {
                        DiamondUIDirector.updateAllObjects();
                        SoundManager.instance.playClip(gemsAudio);
                        SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogDiamondRewarded");
                    }
                });
            }

        });
    }

    internal void setTitle(string title)
    {
        this.textTitle.text = title;
    }
}
