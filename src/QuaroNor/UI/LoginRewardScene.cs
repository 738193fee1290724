/*
 * Grants a fixed 10-diamond reward from the first-login scene and flies the diamond icon up to the
 * diamond counter. Claiming closes the dialog after 0.1 s, and removeSelf unloads the additively
 * loaded scene, so the flying icon is first moved under a DiamondHolder kept across loads.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class LoginRewardScene : Dialog
    {
        public Transform diamondIcon;
        public Transform root;

        public AudioClip gemsAudio;
        public AudioClip claimAudio;

        public void onClaimReward()
        {
            StartCoroutine(fadeOut());

            Diamond.updateUserDiamond(10);
            Diamond.logEventCurrencyIncome("login", 10);

            SoundManager.instance.playClip(claimAudio);

            DiamondUIDirector diamondUI = FindObjectOfType<DiamondUIDirector>();
            // Without a diamond counter in the scene, the reward is still granted but no animation
            // plays.
            if (diamondUI == null) return;

            GameObject parent = GameObject.Find("DiamondHolder");
            // The holder's TouchBlock catches input during the animation; destroying the holder at
            // the end removes it too.
            parent.transform.Find("TouchBlock").GetComponent<Image>().raycastTarget = true;
            DontDestroyOnLoad(parent);
            diamondIcon.SetParent(parent.transform);
            float animTime = 0.4f;
            // Phase one moves the icon to the holder's centre and grows it to 2x over 0.4 s; phase
            // two waits 0.5 s, then shrinks it to 0.7 while flying to the counter's icon.
            diamondIcon.DOLocalMove(Vector3.zero, animTime);
            diamondIcon.DOScale(2, animTime).OnComplete(() =>
            {
                Vector3 uiPosition = diamondUI.transform.Find("Icon").position;
                // The target is converted into the holder's local space because the moves below
                // are local.
                Vector3 localUiPosition = parent.transform.InverseTransformPoint(uiPosition);
                float delay = 0.5f;
                diamondIcon.DOScale(.7f, animTime).SetDelay(delay).SetEase(Ease.InExpo);
                diamondIcon.DOLocalMoveX(localUiPosition.x, animTime).SetDelay(delay).SetEase(Ease.Linear);
                diamondIcon.DOLocalMoveY(localUiPosition.y, animTime).SetDelay(delay).OnComplete(() =>
                {
                    diamondIcon.GetComponent<Image>().DOFade(0, 0.2f).OnComplete(() =>
                    {
                        Destroy(parent);
                    });

                    diamondUI.updateUI();
                    SoundManager.instance.playClip(gemsAudio);
                });
            });
        }

        IEnumerator fadeOut()
        {
            yield return new WaitForSeconds(0.1f);
            closeDialog();
        }

        protected override void removeSelf()
        {
            SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/FirstLoginReward");
        }
    }
}
