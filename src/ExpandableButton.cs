/*
 * Sizes this object's RectTransform to fit a text child. On start, a coroutine rebuilds the layout
 * and waits one frame. It then sets the width to the variationObject's width plus gap, clamped
 * between minWidth and maxWidth, and keeps the height.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ExpandableButton : MonoBehaviour {

public float minWidth;
public float maxWidth = 999f;
public float gap; 

public bool debug;

	void Start () {
		// StartCoroutine runs the coroutine up to its first yield, so the layout rebuild happens
		// now. The new width is set a frame later, after checkOverlap below has run.
		StartCoroutine (checkExpanding("ExpandableButton"));
        var runningText = GetComponent<RunningText>();
        if(runningText != null) {
            runningText.checkOverlap();
        }
        Debug.Log("====> ExpandableButton.Start==" + this.gameObject.transform.FindChild("RunningText/Text")?.gameObject.transform.position);
    }	
	
	void Update () {

	}

	public RectTransform variationObject;

	public IEnumerator checkExpanding(string message) {
		RectTransform rt = GetComponent<RectTransform> ();

		LayoutRebuilder.ForceRebuildLayoutImmediate (rt);

		// The wait lets the rebuilt layout take effect, so that variationObject.sizeDelta gives
		// the text's current width.
		yield return null;

		float texWithoutGap = variationObject.sizeDelta.x;
		float newWidth = texWithoutGap + gap;

		// Example: text 120 wide with gap 20 gives 140, which minWidth 160 raises to 160. The max
		// check runs last, so maxWidth wins if minWidth is larger.
		if (newWidth < minWidth) {
			newWidth = minWidth;
		}
        if(newWidth > maxWidth) {
            newWidth = maxWidth;
        }

        string text = variationObject.GetComponent<UnityEngine.UI.Text>().text;
        if (debug) {
			Debug.LogError (message + ":checkExpanding: set witdh=" + newWidth + " text=" + text + " varWidth=" + texWithoutGap);
		}
		rt.sizeDelta = new Vector2 (newWidth, rt.sizeDelta.y);
	}
}
