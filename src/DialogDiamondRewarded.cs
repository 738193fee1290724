/*
 * Shows a diamond-reward dialog and, when it closes, animates the reward's diamond icons into the
 * on-screen diamond counter before unloading its own additive scene. A caller sets the amount with
 * setDiamondAmount and an optional callback with setCallback. closeDialog then runs one of two
 * collecting animations, chosen by whether a Summary object is present. Both animations park
 * diamondGroup under the object named "Diamond Holder", move it to that holder's origin, then send
 * its children one by one toward the counter's icon, restoring the real counter at the end. After
 * setNoEffect the animation is skipped, the callback runs when the base close completes, and
 * removeSelf unloads the scene.
 */
using System;
using Evvezo.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TapBattle;
using QuaroNor;
using QuaroNor.UI;
using QuaroNor.TwistTheBall;

public class DialogDiamondRewarded : Dialog
{
    public LocalizedMappingText textGotReward;
    public Text rewardValue;
    public Transform diamondGroup;
    public Transform diamondHolder;
    public AudioClip claimAudio, gemsAudio;
    Action callback;
    /// <summary>
    /// When true, closing skips the animation, so the callback comes from closeDialog's completion
    /// and removeSelf does the unload.
    /// </summary>
    bool noEffect = false;
    public Transform content;
    /// <summary>
    /// Content starts hidden so it can appear only once the scale-up tween begins, not pop in at
    /// full size.
    /// </summary>
    void Awake()
    {
        if (content != null) {
            content.gameObject.SetActive(false);
        }
    }
    protected override void onDialogAppeared(){
        if (content != null) {
            // Tweens a uniform scale from 0.01 up to the content's authored x scale over 0.2 s.
            DOVirtual.Float(0.01f, content.localScale.x, 0.2f, (float scale) => {
                content.localScale = new Vector3(scale, scale, scale);
            }).OnStart(()=>{
                content.gameObject.SetActive(true);
            });
        }
    }
    public void setDiamondAmount(int numDiamonds){
        rewardValue.text = "+" + numDiamonds;
        // The amount is the single value filled into the localized reward text.
        textGotReward.updateValues(new string[]{""+numDiamonds});
    }
    public void setCallback(Action callback){
        this.callback = callback;
    }
    public override void closeDialog(Action onComplete){
        if (!noEffect){
            // The animation's own ending calls the callback and unloads the scene, so in this path
            // the base completion only runs onComplete.
            runEffectCollecting();
        }
        base.closeDialog(()=>{
            if (noEffect && callback != null){
                callback();
            }
            if (onComplete != null){
                onComplete();
            }
        });
    }
    protected override void removeSelf(){
        // Only the noEffect path unloads here; otherwise the collecting animation unloads the
        // scene when it ends.
        if (noEffect){
            SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogDiamondRewarded");
        }
    }
    public void runEffectCollecting(){
        // A Summary present means the counter to fly into belongs to the summary screen.
        if (GameObject.FindObjectOfType<Summary>() == null){
            runEffectCollectingDiamond();
        }else{
            runEffectCollectingDiamondFromSceneSummary();
        }
    }
    internal void runEffectCollectingDiamond(){
        SoundManager.instance.playClip(claimAudio);
        GameObject originTarget = FindObjectOfType<DiamondUIDirector>().gameObject;
        Transform holder = GameObject.Find("Diamond Holder").transform;
        // A clone of the live counter is drawn under the holder, above the dialog, while the
        // original stays hidden until the animation ends.
        Transform targetTransform = Instantiate(originTarget, holder, true).transform;
        Vector3 endPos = targetTransform.Find("Icon").position;
        // The counter icon's position in the holder's local space is the flight target.
        Vector3 localPos = holder.InverseTransformPoint(endPos);

        // The clone shows the original's text, and its layout is rebuilt so the Icon position
        // matches the text width.
        targetTransform.GetComponentInChildren<Text>().text = originTarget.GetComponentInChildren<Text>().text;
        LayoutRebuilder.ForceRebuildLayoutImmediate(targetTransform.GetComponent<RectTransform>());
        originTarget.SetActive(false);

        diamondGroup.SetParent(holder);

        float animTime = 0.4f;
        diamondGroup.DOScale(2f, animTime);
        diamondGroup.DOLocalMove(Vector3.zero, animTime).OnComplete(()=>{
            float delay = 0f;
            // Children go from last to first, each starting 0.2 s after the previous; with 3 icons
            // the delays are 0.2, 0.4 and 0.6 s.
            for (int i = diamondGroup.childCount - 1; i >= 0; i--){
                int _i = i;
                Transform diamondIcon = diamondGroup.GetChild(i);
                delay += 0.2f;
                diamondIcon.DOScale(0.4f, animTime).SetDelay(delay).SetEase(Ease.InExpo);
                // X and Y tween separately with different eases, so the path curves. The target is
                // halved because diamondGroup sits at the holder's origin at scale 2.
                diamondIcon.DOLocalMoveX(localPos.x / 2, animTime).SetEase(Ease.Linear).SetDelay(delay);
                diamondIcon.DOLocalMoveY(localPos.y / 2, animTime).SetDelay(delay).OnComplete(()=>{
                    diamondIcon.GetComponent<Image>().DOFade(0, 0.2f);
                    // Index 0 is launched last, so its arrival restores the real counter and
                    // destroys the clone and the group.
                    if (_i == 0){
                        originTarget.SetActive(true);
                        Destroy(targetTransform.gameObject);
                        Destroy(diamondGroup.gameObject);
                    }
                    // The highest index arrives first; its arrival refreshes every counter, plays
                    // the gem sound, calls the callback and unloads the scene.
                    if (_i == diamondGroup.childCount - 1){
                        DiamondUIDirector.updateAllObjects();
                        SoundManager.instance.playClip(gemsAudio);
                        if (callback != null){
                            callback();
                        }
                        SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogDiamondRewarded");
                    }
                });
            }
        });
    }
    void runEffectCollectingDiamondFromSceneSummary(){
        SoundManager.instance.playClip(claimAudio);

            Summary summary = FindObjectOfType<Summary>();
            Transform holder = GameObject.Find("Diamond Holder").transform;
            GameObject originTarget = summary.diamondGroup;
            // The director is removed before cloning so neither copy refreshes its number during
            // the flight; both get one back when the animation ends.
            Destroy(originTarget.GetComponentInChildren<DiamondUIDirector>());
            GameObject targetObject = Instantiate(originTarget);
            Transform targetTransform = targetObject.transform;
            originTarget.SetActive(false);
            targetTransform.SetParent(holder);
            targetTransform.localScale = Vector3.one;
            // Both points are taken in summary.root's local space and used as local positions
            // under the holder.
            Vector3 pos = summary.root.InverseTransformPoint(summary.transformTotalDiamonds.position);
            Vector3 endPos = summary.root.InverseTransformPoint(summary.transformTotalDiamonds.Find("Icon").position);
            targetTransform.localPosition = pos;

            diamondGroup.SetParent(holder);

            float animTime = 0.4f;
            diamondGroup.DOScale(2f, animTime);
            diamondGroup.DOLocalMove(Vector3.zero, animTime).OnComplete(()=>{
                float delay = 0f;
                for (int i = diamondGroup.childCount - 1; i >= 0; i--){
                    int _i = i;
                    Transform diamondIcon = diamondGroup.GetChild(i);
                    delay += 0.2f;
                    diamondIcon.DOScale(0.4f, animTime).SetDelay(delay).SetEase(Ease.InExpo);
                    diamondIcon.DOLocalMoveX(endPos.x / 2, animTime).SetEase(Ease.Linear).SetDelay(delay);
                    diamondIcon.DOLocalMoveY(endPos.y / 2, animTime).SetDelay(delay).OnComplete(()=>{
                        diamondIcon.GetComponent<Image>().DOFade(0, 0.2f);
                        // Here the last-launched icon, index 0, also calls the callback and
                        // unloads the scene.
                        if (_i == 0){
                            originTarget.AddComponent<DiamondUIDirector>();
                            targetObject.AddComponent<DiamondUIDirector>();
                            originTarget.SetActive(true);
                            Destroy(targetObject);
                            Destroy(diamondGroup.gameObject);
                            if (callback != null){
                                callback();
                            }
                            SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogDiamondRewarded");
                        }
                        if (_i == diamondGroup.childCount - 1){
                            DiamondUIDirector.updateAllObjects();
                            SoundManager.instance.playClip(gemsAudio);
                        }
                    });
                }
            });
    }

    /// <summary>
    /// Takes effect only if called before closeDialog.
    /// </summary>
    internal void setNoEffect()
    {
        noEffect = true;
    }
}
