/*
 * Works out, once per run, how a 1080×1920 reference layout fits the real screen's aspect ratio
 * and stores three fitted sizes in static fields, which stay zero until initialize has been
 * called. It also converts screen pixels into canvas coordinates.
 */
using UnityEngine;

public class Device : MonoBehaviour {
	public const float refWidth = 1080f;
	public const float refHeight = 1920f;

	public static float expandedWidth; 
	public static float expandedHeight;

	public static float matchedWidthWidth;
	public static float matchedWidthHeight;

	public static float matchedHeightWidth;
	public static float matchedHeightHeight;

	public static float screenAspectRatio;

	public static void initialize() {
		if (expandedWidth > 0) { // only run once
			return;
		}

		screenAspectRatio = (float)Screen.width / (float)Screen.height;

		// A screen narrower than 9:16 keeps the reference width and grows the height; a wider one
		// keeps the height. So a 1080×2400 screen (0.45) gives 1080×2400, and a 1536×2048 screen
		// (0.75) gives 1440×1920.
		if(screenAspectRatio < refWidth/refHeight) {
			expandedWidth = refWidth;
			expandedHeight = expandedWidth/screenAspectRatio;
		} else {
			expandedHeight = refHeight;
			expandedWidth = expandedHeight*screenAspectRatio;
		}

		matchedWidthWidth = refWidth;
		matchedWidthHeight = matchedWidthWidth/screenAspectRatio;

		matchedHeightHeight = refHeight;
		matchedHeightWidth = matchedHeightHeight*screenAspectRatio;

		Debug.Log ("screenWidth = " + Screen.width + ", screenHeight = " + Screen.height);
		Debug.Log ("expandedWidth = " + expandedWidth + ", expandedHeight = " + expandedHeight);
		Debug.Log ("matchedWidthWidth = " + matchedWidthWidth + ", matchedWidthHeight = " + matchedWidthHeight);
		Debug.Log ("matchedHeightWidth = " + matchedHeightWidth + ", matchedHeightHeight = " + matchedHeightHeight);
	}

	public static bool isEditor() {
		return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor;
	}

	public static Vector2 screenPointToLocalPointInCanvasOverlay(Vector2 screenPoint, Canvas canvas) {
		Vector2 actualSize = canvas.GetComponent<RectTransform>().sizeDelta;
		float scaleX = actualSize.x/Screen.width;
		float scaleY = actualSize.y/Screen.height;

		// Pixels are scaled to the canvas size and then shifted by half of it. On a 540×960 screen
		// with a 1080×1920 canvas, (270,480) scales to (540,960) and ends at (0,0).
		Vector2 result = new Vector2(screenPoint.x*scaleX - actualSize.x/2, screenPoint.y*scaleY - actualSize.y/2);
		return result;
	}
}
