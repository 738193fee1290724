/*
 * Renders one achievement row from its catalogue entry and handles claiming its reward. It picks a
 * locked, in-progress, claimable or claimed look from the achievement's local level and the
 * PlayerPrefs claimed key. It then writes that key on claim and hands the diamond animation to
 * AchievementScene.
 */
using UnityEngine;
using UnityEngine.UI;
using CloudOnce;
using Lean.Localization;

namespace QuaroNor.UI
{
	public class AchievementItem : MonoBehaviour
	{
		public Image achievementIcon;
		public Text title;
		public Text description;
		public GameObject buttonClaim;
		public GameObject claimedIcon;
		public Image progressFill;
		public Text buttonLabel;
		public Text textDiamondReward;
		public GameObject iconDiamondReward;
		public GameObject iconLock;

		private int descriptionFontSize;
		private AchievementItemData data;
		/// <summary>
		/// The entry is kept so updateUI can redraw the row after a claim. Description text comes
		/// from the localization key "acde_" + id.
		/// </summary>
		public void setData(AchievementItemData data){
			this.data = data;
			title.text = data.name;
			description.text = LeanLocalization.GetTranslationText ("acde_"+data.id);
			achievementIcon.sprite = UnityEngine.Resources.Load<Sprite> ("Achievement/" + data.iconFilePath);
			textDiamondReward.text = data.diamondReward.ToString ();
			int currentLevel = data.achievement.getLocalLevel ();
			// Example with target 10: level 0 shows the lock, level 3 shows "3/10" with fill 0.3
			// and a disabled button, and level 10 or more shows the claim or claimed state.
			if (currentLevel == 0) {
				buttonClaim.SetActive (false);
				iconLock.SetActive (true);
			} else if (currentLevel < data.maxLevel) {
				buttonLabel.text = currentLevel + "/" + data.maxLevel;
				progressFill.fillAmount = ((float)currentLevel) / data.maxLevel;
				progressFill.GetComponent<Button> ().interactable = false;
			} else {
				if (PlayerPrefs.GetInt ("achievement_" + data.id, 0) == 1) {
					buttonClaim.SetActive (false);
					iconDiamondReward.transform.parent.gameObject.SetActive (false);
					claimedIcon.SetActive (true);
				} else {
					// reached all goal, waiting for claiming reward
					buttonClaim.GetComponentInChildren<Button> ().interactable = true;
					buttonClaim.GetComponentInChildren<LeanLocalizedTextArgs> ().enabled = true;
					progressFill.fillAmount = 1;
					buttonClaim.GetComponentInChildren<Button> ().interactable = true;
					UppercaseHelper.updateAllObjects ();

					ExpandableButton expandableButton = buttonClaim.GetComponent<ExpandableButton> ();
					if (expandableButton != null) {
						
					}
				}
			}
		}

		public void claimReward(){
			// guard seft in case of users click multiple times
			if (PlayerPrefs.GetInt ("achievement_" + data.id, 0) == 1) {
				return;
			}
			SoundManager.playSoundOnClick();
			PlayerPrefs.SetInt ("achievement_"+data.id, 1);
			Diamond.updateUserDiamond (data.diamondReward);
			Diamond.logEventCurrencyIncome ("achievement", data.diamondReward);
			// Reports the full target level and a true flag for this id to the backend.
			ParseClient.updateUserAchievement (data.id, data.maxLevel, true);
			UI.AchievementNotification.updateUI ();
			// Once the diamond animation finishes, AchievementScene calls updateUI on this row,
			// which redraws it in the claimed state.
			FindObjectOfType<AchievementScene> ().runEffectCollectingDiamond (this, () => {
			});
		}

		internal void updateUI ()
		{
			if (data != null) {
				setData (data);
			}
		}
	}
}
