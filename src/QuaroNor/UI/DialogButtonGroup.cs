/*
 * Gives a set of dialog buttons one shared width. Every label is measured, the widest width is
 * clamped to the min/max range, and each label and its parent button are resized to match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
	public class DialogButtonGroup : MonoBehaviour
	{
		public List<ContentSizeFitter> fitters;

		public float maxWidth = 350f;

		public float minWidth = 240f;

		public float padding = 60f;

		private void Start()
		{
			if (fitters == null)
			{
				return;
			}
			// With an empty list the width clamps to minWidth, but no button is resized.
			float maxLabelWidth = 0f;
			foreach (ContentSizeFitter fitter in fitters)
			{
				fitter.enabled = true;
				RectTransform rect = fitter.GetComponent<RectTransform>();
				LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
				float width = rect.sizeDelta.x;
				if (maxLabelWidth < width)
				{
					maxLabelWidth = width;
				}
				fitter.enabled = false;
			}
			// Labels of 180 and 300 give 300, so each parent becomes 300 + 120 = 420. If every
			// label is narrower than 240, all of them get 240.
			maxLabelWidth = Mathf.Clamp(maxLabelWidth, minWidth, maxWidth);
			foreach (ContentSizeFitter fitter in fitters)
			{
				RectTransform rect = fitter.GetComponent<RectTransform>();
				rect.sizeDelta = new Vector2(maxLabelWidth, rect.sizeDelta.y);
				rect = fitter.transform.parent.GetComponent<RectTransform>();
				rect.sizeDelta = new Vector2(maxLabelWidth + 2f * padding, rect.sizeDelta.y);
			}
		}
	}
}
