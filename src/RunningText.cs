/*
 * Scrolls a text back and forth when it is wider than its parent. Two seconds after start it
 * measures the overlap, and Update then moves it between the two ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class RunningText : MonoBehaviour {

	public float speedX;
	public bool debug;
	float overlap;
	float parentWidth = 1080f;
	public float padding = 5f;
	float contentWidth;
	float initialPosX;
	float speed;
	IEnumerator Start () {
		yield return new WaitForSeconds (2f);
        initialPosX = this.transform.localPosition.x;
		checkOverlap ();
        speed = speedX;
        if (debug) {
            Debug.LogError ("Start save speed=" + speed);
        }
	}

    void Awake(){
        speed = speedX;
        if (debug) {
            Debug.LogError ("Awake save speed=" + speed);
        }
    }

	/// <summary>
	/// Overlap is content width minus parent width. For example, 1300 in a 1000 parent gives 300,
	/// so the text starts at x = 150, and with padding 5 Update turns around at -155 and +155. Text
	/// that fits is placed at x = 0 and never moves.
	/// </summary>
	public void checkOverlap(){
		RectTransform rectTransform = GetComponent<RectTransform> ();
		if (rectTransform == null) {
			return;
		}
		contentWidth = rectTransform.sizeDelta.x;
		parentWidth =  transform.parent.GetComponent<RectTransform>().rect.width;
		overlap = contentWidth - parentWidth;
		if (overlap > 0) {
			initialPosX = overlap/2;
		} else {
            initialPosX = 0;
		}
		transform.localPosition = new Vector3 (initialPosX, transform.localPosition.y, transform.localPosition.z);
		if (debug) {
			Debug.LogError ("checkOverLap=" + overlap + "  text=" + GetComponent<Text> ().text + "  parentWidth=" + parentWidth + "  contentWidth=" + contentWidth +"  initialPosX="+initialPosX);
		}
    }

	void Update () {
		if (overlap > 0) {
            if (transform.localPosition.x <= -overlap / 2 - padding)
            {
                speed = -speedX;
            }
            else if (transform.localPosition.x >= overlap / 2 + padding)
            {
                speed = speedX;
            }
			if (debug) {
				Debug.Log ("x=" + transform.localPosition.x + "overlap=" + overlap + "speed=" + speed + "/speedX=" + speedX);
			}
            // Unscaled time keeps the text moving while the game is paused, and a frame longer
            // than half a second counts as zero so the text does not jump.
            float duration = Time.unscaledDeltaTime;
            if (duration > 0.5f) {
                duration = 0;
            }
			transform.localPosition += Vector3.left * speed * duration;
		}
	}
}
