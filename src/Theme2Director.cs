/*
 * Sets up theme two's scene and reacts to game, combo and jump events. Awake registers the
 * colours, drops the dust rain below graphicLevel 2 and the ball trail below level 1, and
 * otherwise clones the trail under the player. Game end and combo changes set the dust rate and
 * speed. The grid pauses on continue or restart and resumes when the player starts running.
 * player.enableTheme1BallTrail is shared state: it is cleared while a theme two trail shows and
 * set again when the trail is hidden.
 */
using System.Collections.Generic;
using QuaroNor;
using TapBattle;
using UnityEngine;

public class Theme2Director : MonoBehaviour, EventListener<GameEvent>, EventListener<ComboGainEvent>, EventListener<PlayerJumpingEvent> {
	public ParticleSystem dustRain;
	public GameObject liveBallTrail;
	/// <summary>
	/// Second copy of the trail, parented to the player; it exists only when graphicLevel is at
	/// least 1.
	/// </summary>
	GameObject ballTrailClone;
	/// <summary>
	/// Picks which copy a perfect jump shows; it flips each time a non-perfect jump hides the
	/// trails.
	/// </summary>
	bool isCloneTurn;

	public QuaroNor.UI.Player player;
	public SkyBackground outGameSkyColor;
	public List<ColorPack> runtimeColors;
	public List<ColorPack> comboColors;

	// Use this for initialization
	void Awake() {
		GradientController.instance.setupForTheme(outGameSkyColor, runtimeColors, comboColors);

		if (GameSystem.graphicLevel < 2) {
			Destroy (dustRain.gameObject);
		}

		if (GameSystem.graphicLevel < 1) {
			Destroy (liveBallTrail);
		} else {
			ballTrailClone = Instantiate (liveBallTrail, player.transform);
		}

		GradientController.instance.switchToColorInGame();
	}



	public void OnEvent(GameEvent newEvent) {
		if (newEvent.EventName.Equals("GameComplete")
			|| newEvent.EventName.Equals("GameOver")) {
			if (dustRain != null) {
				var emission = dustRain.emission;
				// At game end, dust falls at rate 0.5 with normal simulation speed.
				emission.rateOverTime = 0.5f;

				var main = dustRain.main;
				main.simulationSpeed = 1;
			}

			// This check also covers the clone, which exists exactly when the live trail was kept.
			if (liveBallTrail != null) {
				liveBallTrail.SetActive (false);
				ballTrailClone.SetActive (false);
			}

			player.enableTheme1BallTrail = true;
			GradientController.instance.switchToColorSceneResult ();
		} else if (newEvent.EventName.Equals ("GameContinue")) {
			FindObjectOfType<GridMoving> ().pause ();
			GradientController.instance.switchToColorInGame ();
		} else if (newEvent.EventName.Equals ("GameRestart")) {
			FindObjectOfType<GridMoving> ().pause ();
			GradientController.instance.switchToColorInGame ();
		} else if (newEvent.EventName.Equals ("PlayerStartRunning") && GameSystem.graphicLevel > 0) {
			FindObjectOfType<GridMoving> ().resume ();
		}
	}



	public void OnEvent(ComboGainEvent newEvent) {
		int combo = newEvent.combo;
		if (combo == 0) {
			GradientController.instance.resetToRuntimeColor ();
			if (dustRain != null) {
				var emission = dustRain.emission;
				emission.rateOverTime = 0.3f;

				var main = dustRain.main;
				main.simulationSpeed = 1;
			}
		} else {
			// Only the first combo step sets rate 1 at double speed; higher combos keep that, and
			// combo 0 drops the rate to 0.3.
			if (combo == 1 && dustRain != null) {
				var emission = dustRain.emission;
				emission.rateOverTime = 1f;

				var main = dustRain.main;
				main.simulationSpeed = 2;
			}
			GradientController.instance.switchToComboColor (combo - 1);
		}
	}

	public void OnEvent(PlayerJumpingEvent newEvent) {
		if (newEvent.isPerfect) {
			if (liveBallTrail != null) {
				// True means no theme two trail is showing, so a perfect jump turns on one copy
				// and later perfect jumps change nothing.
				if (player.enableTheme1BallTrail) {
					player.enableTheme1BallTrail = false;

					if (isCloneTurn)
						ballTrailClone.SetActive (true);
					else {
						liveBallTrail.SetActive (true);
					}
				}
			}
		} else {
			if (liveBallTrail != null) {
				// A miss hides both copies and flips isCloneTurn, so the next perfect streak uses
				// the other copy.
				if (!player.enableTheme1BallTrail) {
					isCloneTurn = !isCloneTurn;
					player.enableTheme1BallTrail = true;
					liveBallTrail.SetActive (false);
					ballTrailClone.SetActive (false);
				}
			}
		}
	}

	void OnEnable() {
		EventRegister.StartEventListener<GameEvent>(this);
		EventRegister.StartEventListener<ComboGainEvent>(this);
		EventRegister.StartEventListener<PlayerJumpingEvent> (this);
	}

	void OnDisable() {
		EventRegister.StopEventListener<GameEvent>(this);
		EventRegister.StopEventListener<ComboGainEvent>(this);
		EventRegister.StopEventListener<PlayerJumpingEvent> (this);
	}
}
