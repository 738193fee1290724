using System;
using UnityEngine;

namespace QuaroNor
{
    /// <summary>
    /// Asks the player to rate the game, once: the song list queues the question the first time it
    /// opens after the player has won stars. The rate buttons open the store page straight away.
    /// </summary>
    public class RateUsManager : Popup
    {
        const string PREFS_ASKED = "rate_us_asked";

        static RateUsManager instance;

        public static RateUsManager getInstance()
        {
            if (instance == null)
            {
                instance = new RateUsManager();
            }
            return instance;
        }

        public bool needShowRateDialog()
        {
            return PlayerPrefs.GetInt(PREFS_ASKED, 0) == 0 && User.main.stars > 0;
        }

        public void show(Action onDismiss)
        {
            PlayerPrefs.SetInt(PREFS_ASKED, 1);
            PlayerPrefs.Save();
            DialogUtil.showDialog2Buttons("Rate us", "Enjoying the game? Please rate it in the store.", "Later", "Rate")
                .setOnButton2Click(rateAndReview)
                .setOnDismissed(onDismiss);
        }

        public static void rateAndReview()
        {
            Application.OpenURL(Constant.STORE_URL);
        }
    }
}
