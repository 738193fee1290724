/*
 * Plays the click sound, logs a rate action, then opens the rate-and-review flow.
 */
using UnityEngine;


namespace QuaroNor.UI {
    public class ItemRate : MonoBehaviour {

    	public void onClickButtonRate() {
    		SoundManager.playSoundOnClick();

            RubyAnalytics.logEventAction("rate_popup", "rate");
            RateUsManager.rateAndReview();
    	}


    }
}
