/*
 * Switches a leaderboard button between three states. Ready is the only clickable state, selected
 * is the only one that shows the selected marker, and disabled shows neither.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardButton : MonoBehaviour
{
	public Button button;

	public GameObject selected;

	public Text textLabel;

	public void setStateReady()
	{
		button.interactable = true;
		selected.SetActive(false);
	}

	public void setStateSelected()
	{
		button.interactable = false;
		selected.SetActive(true);
	}

	public void setStateDisabled()
	{
		button.interactable = false;
		selected.SetActive(false);
	}
}
