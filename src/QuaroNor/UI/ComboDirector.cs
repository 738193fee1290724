/*
 * Animates combo feedback with DOTween: a vertical bar filled in fifteenths of the combo count,
 * multiplier labels that enlarge at milestones, a fading greeting and floating score popups.
 * fillProgress keeps the enlarged label in lastLabel so that the next milestone, or a reset to
 * zero, can shrink it back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class ComboDirector : MonoBehaviour
    {
        public Text comboGreeting;
        public Transform comboProgress;
        public Transform label2x;
        public Transform label3x;
        public Transform label4x;
        public GameObject comboGainPrefab;
        private float progressHeight;
        private Transform lastLabel;
        // Use this for initialization
        void Start()
        {
            progressHeight = comboProgress.GetComponentInParent<RectTransform>().sizeDelta.y;
        }


        internal void fillProgress(int numberCombo)
        {
            // The fill is the count over 15, clamped to 0..1: a count of 6 gives 0.4, and 20 stays
            // at 1.
            float fillSize = Mathf.Clamp01(numberCombo / 15f);
            // SetSpeedBased turns 1.2 into a speed in scale units per second, so a full change
            // from 0 to 1 takes about 0.83 s.
            comboProgress.DOScaleY(fillSize, 1.2f).SetSpeedBased();

            Transform label = null;
            // Labels change only at exactly 5, 10 or 15; counts in between keep the current label
            // enlarged.
            if(numberCombo == 15)
            {
                label = label4x;
            }
            else if(numberCombo == 10)
            {
                label = label3x;
            }
            else if(numberCombo == 5)
            {
                label = label2x;
            }

            if (label != null)
            {
                if (lastLabel != null)
                    lastLabel.DOScale(1, 0.3f);
                label.DOScale(2.0f, 0.3f);
                lastLabel = label;
            }
            else
            {
                if (numberCombo == 0 && lastLabel != null)
                { 
                    lastLabel.DOScale(1, 0.3f);
                    lastLabel = null;
                }
            }
        }

        internal void fadeInComboGreeting(string message)
        {
            comboGreeting.text = message;
            comboGreeting.gameObject.SetActive(true);
            // Kills the transform tweens and the CanvasGroup fades, so an earlier greeting's fade-out
            // cannot hide this one.
            comboGreeting.transform.DOKill();
            comboGreeting.GetComponent<CanvasGroup>().DOKill();
            // Starting again from alpha 0 shows the greeting for about 2.1 s: 0.3 s fading in, 1.5
            // s held, 0.3 s fading out, then it is deactivated.
            comboGreeting.GetComponent<CanvasGroup>().alpha = 0;
            comboGreeting.GetComponent<CanvasGroup>().DOFade(1, 0.3f).OnComplete(()=>
            {
                comboGreeting.GetComponent<CanvasGroup>().DOFade(0, 0.3f).SetDelay(1.5f).OnComplete(() =>
                {
                    comboGreeting.gameObject.SetActive(false);
                });
            });
        }

        internal void fadeInComboGain(int score)
        {
            GameObject comboGain = GameObject.Instantiate(comboGainPrefab, this.transform, false);
            comboGain.GetComponent<Text>().text = "完美 +" + score;
            // From() tweens start at the given value, so the popup rises from 250 units below its
            // spot and fades in. Each call makes its own object, which is destroyed after it fades
            // out.
            comboGain.transform.DOLocalMoveY(comboGain.transform.localPosition.y - 250, 0.2f).From();
            comboGain.GetComponent<CanvasGroup>().DOFade(0, 0.1f).From().OnComplete(delegate ()
            {
                comboGain.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetDelay(0.3f).OnComplete(() =>
                {
                    GameObject.Destroy(comboGain);
                });
            });
        }
    }
}
