/*
 * Keeps the diamond balance rules and the growing price of continuing with diamonds, and refreshes
 * the on-screen diamond counters. init sets that price once, doubled when remote config turns on
 * new pricing; updateDiamondNeedContinue doubles it on each call and resetDiamondNeedContinue
 * restores the default.
 */
using UnityEngine;

namespace QuaroNor{
	public class Diamond  {
		public static int DEFAULT_DIAMOND_NEED_CONTINUE = 5;
		public static int diamondNeedToContinue = DEFAULT_DIAMOND_NEED_CONTINUE;
		static bool initted = false;

		public static void init()
		{
			// Only the first call takes effect, so later calls don't undo doublings made since.
			if (initted) return;
			diamondNeedToContinue = DEFAULT_DIAMOND_NEED_CONTINUE;
			if (RemoteConfig.getInstance().getConfigNewPricing()){
				diamondNeedToContinue = 2 * DEFAULT_DIAMOND_NEED_CONTINUE;
			}
			initted = true;
		}

		public static bool updateUserDiamond(int amount){
			// Credits always succeed; a debit needs enough balance. With a balance of 30, an
			// amount of -50 returns false and leaves 30.
			if (amount >= 0 || User.main.diamonds >= -amount){
				User.main.diamonds += amount;
				return true;
			}
			return false;
		}

		public static bool canContinueWithDiamond(){
			return User.main.diamonds >= diamondNeedToContinue;
		}
		
		public static void resetDiamondNeedContinue(){
			diamondNeedToContinue = DEFAULT_DIAMOND_NEED_CONTINUE;
		}

		public static void updateDiamondNeedContinue(){
			diamondNeedToContinue *= 2;
		}
		
		public static void logEventCurrencyIncome(string type, long value){
		}
	}
}

namespace QuaroNor.UI{
    public class DiamondUIDirector : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            updateUI();
        }

        public void updateUI()
        {
            // Any failure, such as having no Text child, is swallowed.
            try{
                GetComponentInChildren<UnityEngine.UI.Text>().text = User.main.diamonds.ToString();    
                UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
                if (GetComponentInParent<UnityEngine.UI.HorizontalLayoutGroup>() != null){
                    UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponentInParent<RectTransform>());
                }
            }catch{}
        }

        void OnEnable()
        {
            updateUI();
        }

        /// <summary>
        /// FindObjectsOfType finds only active counters; inactive ones catch up through OnEnable
        /// when shown.
        /// </summary>
        internal static void updateAllObjects()
        {
            foreach (DiamondUIDirector obj in GameObject.FindObjectsOfType<DiamondUIDirector>())
            {
                obj.updateUI();
            }
        }
    }
}
