/*
 * Dialog listing newly available songs. It fills a list with SongHolder rows, grows its background
 * to fit them and routes closing through onComplete or onDismiss. It unloads its own additive
 * scene when removed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Lean.Localization;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace QuaroNor.UI
{
    public class UnlockedSongScene : Dialog
    {
		public Transform listview;

		public GameObject prefabSongHolder;
		public Text title;

		internal Action onDismiss;

		float dialogHeight;
		float maxDialogHeight = 1200f;

		protected override void Start()
		{
			base.Start();

			GameSystem.currentScene = "PopupUnlockedSong";
		}

		public void changeTitle()
		{
			this.title.text = LeanLocalization.GetTranslationText("new_songs", "New songs available!");
		}

		public void setSongData(List<SongData> listSong)
		{
			for (int i = 0; i < listSong.Count; i++)
			{
				// Rows go under the list view's first child, which is the scroll content.
				GameObject go = Instantiate(prefabSongHolder, this.listview.GetChild(0));
				go.SetActive(true);

				var holder = go.GetComponent<SongHolder>();
				holder.setSongData(listSong[i]);

				// Rows that are still counting down get the songbook's countdown ticks.
				if (!holder.setUnlocked || holder.isUnlocked30Mins)
				{
					FindObjectOfType<Songbook>().onCountdown += holder.onCountdown;
				}

				// Only the first song, and only when it is a local song, is previewed
				// automatically, 0.5 s after the list is built.
				if (i == 0 && listSong[i].isLocalSong())
				{
					DOVirtual.DelayedCall(0.5f, () => holder.OnClickButtonPreview());
				}

				if (i == listSong.Count - 1)
				{
					Transform devider = go.transform.Find("devider");
					if (devider != null)
					{
						devider.gameObject.SetActive(false);
					}
				}
			}

			// The background's authored height already fits one row, so each further row adds one
			// prefab height. Example: 700 plus 3 × 200 for four songs gives 1300, which is capped
			// to 1200.
			RectTransform background = transform.GetChild(0).GetComponent<RectTransform>();
			dialogHeight = background.sizeDelta.y;

			RectTransform holderRect = prefabSongHolder.GetComponent<RectTransform>();
			dialogHeight += (listSong.Count - 1) * holderRect.sizeDelta.y;

			setBackgroundHeight(Mathf.Min(dialogHeight, maxDialogHeight));
		}

		public override void closeDialog(Action onComplete)
		{
			SongPreviewer.instance.stop();

			base.closeDialog(delegate
			{
				// Closing for Play also clears any queued popups; a plain dismiss calls onDismiss
				// instead.
				if (onComplete != null)
				{
					onComplete();

					PopupQueue.clear();
				}
				else if (onDismiss != null)
				{
					onDismiss();
				}
			});
		}

		protected override void removeSelf()
		{
			GameSystem.currentScene = "Songbook";
			// Gives the current-scene name back to the songbook before unloading this dialog's
			// scene.
			SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/NewSongUnlocked");
		}
    }
}
