/*
 * Sizes a button to fit its label. The child ContentSizeFitter measures the text, the width is
 * clamped between minWidth and maxWidth, and the fitter's parent is widened by padding on both
 * sides. This runs at Start, and updateAllObjects runs it again on every ButtonFitter found in the
 * scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
	public class ButtonFitter : MonoBehaviour
	{
		public ContentSizeFitter contentSizeFitter;

		public float maxWidth = 350f;

		public float minWidth = 240f;

		public float padding = 60f;

		public static void updateAllObjects()
		{
			foreach (ButtonFitter buttonFitter in Object.FindObjectsOfType<ButtonFitter>())
			{
				buttonFitter.StartCoroutine(buttonFitter.updateUI());
			}
		}

		private void Start()
		{
			StartCoroutine(updateUI());
		}

		private IEnumerator updateUI()
		{
			if (contentSizeFitter == null)
			{
				contentSizeFitter = GetComponentInChildren<ContentSizeFitter>();
			}
			contentSizeFitter.enabled = true;
			RectTransform rect = contentSizeFitter.GetComponent<RectTransform>();
			LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
			// The width is read one frame after the forced rebuild. The fitter is then disabled so
			// it does not overwrite the size set by hand.
			yield return null;
			float contentWidth = rect.sizeDelta.x;
			contentSizeFitter.enabled = false;
			// With the defaults, a 400-wide label clamps to 350 and its parent gets 350 + 2 × 60 =
			// 470. A 100-wide label becomes 240, with a parent of 360.
			contentWidth = Mathf.Clamp(contentWidth, minWidth, maxWidth);
			rect.sizeDelta = new Vector2(contentWidth, rect.sizeDelta.y);
			rect = contentSizeFitter.transform.parent.GetComponent<RectTransform>();
			rect.sizeDelta = new Vector2(contentWidth + 2f * padding, rect.sizeDelta.y);
		}

		private void Reset()
		{
			contentSizeFitter = GetComponentInChildren<ContentSizeFitter>();
		}
	}
}
