using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
	/// <summary>
	/// Gives every button in the group one shared width, the widest label clamped to the min and
	/// max, so they line up.
	/// </summary>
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
			float num = 0f;
			// A first pass measures every label and a second pass applies the result, so no button
			// is sized before the widest is known.
			foreach (ContentSizeFitter fitter in fitters)
			{
				fitter.enabled = true;
				RectTransform component = fitter.GetComponent<RectTransform>();
				LayoutRebuilder.ForceRebuildLayoutImmediate(component);
				float x = component.sizeDelta.x;
				if (num < x)
				{
					num = x;
				}
				fitter.enabled = false;
			}
			// Example: labels 180 and 300 wide both become 300, and each parent becomes 420 with
			// 60 padding on each side.
			num = Mathf.Clamp(num, minWidth, maxWidth);
			foreach (ContentSizeFitter fitter2 in fitters)
			{
				RectTransform component2 = fitter2.GetComponent<RectTransform>();
				component2.sizeDelta = new Vector2(num, component2.sizeDelta.y);
				component2 = fitter2.transform.parent.GetComponent<RectTransform>();
				component2.sizeDelta = new Vector2(num + 2f * padding, component2.sizeDelta.y);
			}
		}
	}
}
