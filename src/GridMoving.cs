using UnityEngine;

/// <summary>
/// The moving floor grid of the second theme. Theme2Director pauses it when a run ends or is
/// resumed and lets it move again once the ball runs.
/// </summary>
public class GridMoving : MonoBehaviour {
	// The grid's scrolling is scene art, which is not rebuilt; only the state is kept.
	bool moving = true;

	public void pause() {
		moving = false;
	}

	public void resume() {
		moving = true;
	}
}
