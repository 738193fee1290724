using System;
using UnityEngine;

namespace QuaroNor
{
    /// <summary>
    /// Asks the player to rate the game. Nothing in the game says when to ask, so the song list
    /// never queues the question; the rate buttons open the store page straight away.
    /// </summary>
    public class RateUsManager : Popup
    {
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
            return false;
        }

        public void show(Action onDismiss)
        {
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
