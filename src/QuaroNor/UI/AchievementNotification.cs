/*
 * Keeps one badge showing the number of unclaimed achievements, reachable through static methods
 * once its Start has registered the instance and hidden it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI{
	public class AchievementNotification : MonoBehaviour {

		private static AchievementNotification instance;

		// Use this for initialization
		void Start () {
			instance = this;

			gameObject.SetActive (false);
		}

        /// <summary>
        /// Returns false when no instance is registered or nothing is unclaimed. With zero
        /// unclaimed, it shrinks the badge from full size to 0.01 over 0.3 s and then hides it.
        /// Otherwise it shows the badge with the count, so 3 unclaimed shows '3'.
        /// </summary>
        public static bool updateUI(){
            Debug.Log ("====> AchievementNotification.updateUI666");

            if (instance != null && instance.gameObject != null) {
                int numUnclaimed = AchievementHelper.countUnclaimedAchievements ();
                if (numUnclaimed == 0) {
                    instance.transform.localScale = Vector3.one;
                    instance.transform.DOScale (0.01f, 0.3f).SetEase (Ease.InBack).OnComplete (() => {
                        instance.gameObject.SetActive (false);
                    });
                    return false;
                } else {
                    instance.gameObject.SetActive (true);
                    Text text = instance.GetComponentInChildren<Text> ();
                    text.text = numUnclaimed.ToString ();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pops the badge from 0.01 to full scale only when updateUI reported unclaimed
        /// achievements.
        /// </summary>
        public static void zoomIn(){
            if (updateUI ()) {
                instance.gameObject.SetActive (true);
                instance.transform.localScale = Vector3.one * 0.01f;
                instance.transform.DOScale (1, 0.3f).SetEase (Ease.OutBack);
            }
        }

        public static void setInvisible(){
            if (instance != null && instance.gameObject != null) {
                instance.gameObject.SetActive (false);
            }
        }
    }

}
