/*
 * Generic message dialog with one, two or three buttons. Each show method turns on only its own
 * button group and body text, sets the labels, and resizes the panel to fit. It also wires each
 * button to close the dialog and then run the matching DialogListener action. The listener is kept
 * so that removeSelf can call onDismissed once the close animation ends, before the dialog's scene
 * is unloaded.
 */
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.UI
{
	public class DialogSampleScript : Dialog
	{
		public Text dialogTitle;

		public Text dialogBody;

		public Text dialogBody3Buttons;

		public GameObject group1Button;

		public GameObject group2Buttons;

		public GameObject group3Buttons;

		/// <summary>
		/// The body Text of the current layout. updateDialogHeight measures it, so each show method
		/// sets it before calling that method.
		/// </summary>
		private Text bodyText;

		internal DialogListener listener;

		/// <summary>
		/// Lowest height the panel can get from updateDialogHeight.
		/// </summary>
		private float minDialogHeight = 600f;

		public void showDialogConfirm(string title, string description, string confirmButtonLabel, DialogListener listener)
		{
			group1Button.SetActive(true);
			group2Buttons.SetActive(false);
			group3Buttons.SetActive(false);
			dialogBody3Buttons.transform.parent.gameObject.SetActive(false);
			dialogTitle.text = title;
			bodyText = dialogBody;
			bodyText.text = description;
			group1Button.transform.GetChild(0).GetComponentInChildren<Text>().text = confirmButtonLabel;
			group1Button.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate
			{
				SoundManager.playSoundOnClick();
				// closeDialog only starts the close animation, so the button's action runs right
				// away, before removeSelf and onDismissed.
				closeDialog();
				if (listener != null && listener.button1Action != null)
				{
					listener.button1Action();
				}
			});
			updateDialogHeight(0f);
			this.listener = listener;
		}

		public void showDialog2Buttons(string title, string description, string leftButtonText, string rightButtonText, DialogListener listener)
		{
			group1Button.SetActive(false);
			group2Buttons.SetActive(true);
			group3Buttons.SetActive(false);
			dialogBody3Buttons.transform.parent.gameObject.SetActive(false);
			dialogTitle.text = title;
			bodyText = dialogBody;
			bodyText.text = description;
			group2Buttons.transform.GetChild(0).GetComponentInChildren<Text>().text = leftButtonText;
			group2Buttons.transform.GetChild(0).GetComponentInChildren<Button>().onClick.AddListener(delegate
			{
				SoundManager.playSoundOnClick();
				closeDialog();
				if (listener.button1Action != null)
				{
					listener.button1Action();
				}
			});
			group2Buttons.transform.GetChild(1).GetComponentInChildren<Text>().text = rightButtonText;
			group2Buttons.transform.GetChild(1).GetComponentInChildren<Button>().onClick.AddListener(delegate
			{
				SoundManager.playSoundOnClick();
				closeDialog();
				if (listener.button2Action != null)
				{
					listener.button2Action();
				}
			});
			updateDialogHeight(0f);
			this.listener = listener;
		}

		public void showDialog3Buttons(string title, string description, string topButtonLabel, string midButtonLabel, string bottomButtonLabel, DialogListener listener)
		{
			group1Button.SetActive(false);
			group2Buttons.SetActive(false);
			group3Buttons.SetActive(true);
			// The three-button layout has its own body Text, so here it is the regular body's
			// container that gets hidden.
			dialogBody.transform.parent.gameObject.SetActive(false);
			dialogTitle.text = title;
			bodyText = dialogBody3Buttons;
			bodyText.text = description;
			group3Buttons.transform.GetChild(0).GetComponentInChildren<Text>().text = topButtonLabel;
			group3Buttons.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate
			{
				SoundManager.playSoundOnClick();
				closeDialog();
				if (listener.button1Action != null)
				{
					listener.button1Action();
				}
			});
			group3Buttons.transform.GetChild(1).GetComponentInChildren<Text>().text = midButtonLabel;
			group3Buttons.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(delegate
			{
				SoundManager.playSoundOnClick();
				closeDialog();
				if (listener.button2Action != null)
				{
					listener.button2Action();
				}
			});
			group3Buttons.transform.GetChild(2).GetComponentInChildren<Text>().text = bottomButtonLabel;
			group3Buttons.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(delegate
			{
				SoundManager.playSoundOnClick();
				closeDialog();
				if (listener.button3Action != null)
				{
					listener.button3Action();
				}
			});
			// The three-button group's own height is passed as extra height, so the panel grows by
			// it; the other layouts pass 0.
			updateDialogHeight(group3Buttons.GetComponent<RectTransform>().sizeDelta.y);
			this.listener = listener;
		}

		private void updateDialogHeight(float additionalHeight)
		{
			// The body layout is rebuilt first, so its height reflects the text just set.
			LayoutRebuilder.ForceRebuildLayoutImmediate(bodyText.GetComponent<RectTransform>());
			float titleHeight = dialogTitle.transform.parent.GetComponent<RectTransform>().sizeDelta.y;
			float bodyHeight = bodyText.GetComponent<RectTransform>().sizeDelta.y;
			// 150 is added on top of the title and body heights. For example, title 100, body 200
			// and extra 0 give 450, which is raised to the 600 minimum; a body of 500 instead
			// gives 750.
			float height = titleHeight + bodyHeight + 150f + additionalHeight;
			float panelHeight = Mathf.Max(height, minDialogHeight);
			RectTransform panel = base.transform.GetChild(0).GetComponent<RectTransform>();
			panel.sizeDelta = new Vector2(panel.sizeDelta.x, panelHeight);
			UppercaseHelper.updateAllObjects();
		}

		protected override void removeSelf()
		{
			// Every close, whether from a button, the close button or a back press, reaches here
			// through closeDialog, so onDismissed follows each of them.
			if (listener != null && listener.onDismissed != null)
			{
				listener.onDismissed();
			}
			SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/Dialog");
		}
	}
}
