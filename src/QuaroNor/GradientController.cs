/*
 * Drives a backdrop that persists across scenes. Under Theme1 it blends the top and bottom shader
 * colors on one image's material; under Theme2 it fades sky and grid images over it, with a
 * sliding cover and sun effects. switchToColorInGame picks a runtime ColorPack, and after 10
 * seconds switchToRandomColor starts a cycle that picks a different pack every 11 seconds. Every
 * tween shares tweenerId, so cancelTweening and switchToColor kill them as one group. Platform
 * materials are recolored in step with the sky. Starlights and a meteor coroutine decorate the
 * scene when the graphics level allows.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor {

	public class GradientController : MonoBehaviour {
		/// <summary>
		/// Set in Awake, so the most recently awakened controller wins.
		/// </summary>
		internal static GradientController instance;

		public Image outgameBackground;
		public Image ingameSkyBackground;
		public Image ingameGridBackground;

		public Image cover;
		public CanvasGroup sunEmission;

		public GameObject starEmitter;
		public Image skylineEffect;
		public Image skylineBg;
		public Image sunlight;

		public List<Material> listPlatformMaterial;

		public SkyBackground outGameSkyColor;
		private List<ColorPack> runtimeColors;
		private List<ColorPack> comboColors;

		[Space(10)]
		public Transform meteorGroup;
		public Transform starlightGroup;
		public GameObject meteorPrefab;

		private ColorPack currentRuntimeColor;
		private SkyBackground currentBgColor;
		private Color currentPlatformColor;

		private Coroutine loopCoroutine;

		/// <summary>
		/// Every tween and delayed call in this class carries this id, so DOTween.Kill(tweenerId)
		/// stops all of them together.
		/// </summary>
		private int tweenerId = 2018;

		private bool repositioned;

		public static void createGradientBackground() {
			// Looks for an existing object by name first, so only one copy is loaded from
			// Resources; DontDestroyOnLoad keeps it across scene loads.
			GameObject backgroundGroup = GameObject.Find("GameBackground");
			if(backgroundGroup == null) {
				backgroundGroup = Instantiate(Resources.Load("GameBackground")) as GameObject;
				backgroundGroup.name = "GameBackground";

				DontDestroyOnLoad (backgroundGroup);
			}


		}

		internal void setupForTheme(SkyBackground outGameSkyColor, List<ColorPack> runtimeColors, List<ColorPack> comboColors) {
			this.outGameSkyColor = outGameSkyColor;
			this.runtimeColors = runtimeColors;
			this.comboColors = comboColors;

			// Gives the first Theme1 blend its starting color.
			currentBgColor = outGameSkyColor;

			if (GameSystem.currentTheme == Themes.Theme1) {
				outgameBackground.gameObject.SetActive (true);
				ingameSkyBackground.gameObject.SetActive (false);
				ingameGridBackground.gameObject.SetActive (false);
				cover.gameObject.SetActive (false);
			} else if (GameSystem.currentTheme == Themes.Theme2) {
				ingameSkyBackground.gameObject.SetActive (true);
				ingameGridBackground.gameObject.SetActive (true);
				cover.gameObject.SetActive (true);
			}
		}

		private void Awake(){
			instance = this;

			//careful of setting up game on each scene.
			if (Device.expandedWidth == 0f) {
				Device.initialize ();
			}
		}

		// Use this for initialization
		void Start () {

			// Start reads outGameSkyColor, so setupForTheme or the inspector must have supplied it
			// by this point.
			outgameBackground.material.SetColor ("_TopColor", outGameSkyColor.top);
			outgameBackground.material.SetColor ("_BottomColor", outGameSkyColor.bottom);

			starEmitter.SetActive(false);
			cover.material.SetFloat ("_Slide", 0f);


			// When no value is stored, graphic_level reads as 2, so decorations appear unless the
			// stored level is 0 or less.
			if (PlayerPrefs.GetInt ("graphic_level", 2) > 0) {
				createStarlights ();

				createMeteorShower ();
			}
		}

		public void switchToColorSceneResult(){
			cancelTweening ();

			if (GameSystem.currentTheme == Themes.Theme1) {
				setBackgroundColor (outGameSkyColor, 1f);
				
			} else if (GameSystem.currentTheme == Themes.Theme2) {

				outgameBackground.gameObject.SetActive (true);
				starEmitter.SetActive (false);

				// The cover slides back over 1 second while the sun effects fade over 0.5 seconds;
				// only then do the in-game images fade out over another second.
				cover.material.DOFloat (0f, "_Slide", 1f).SetId (tweenerId).SetEase(Ease.Linear);
				fadeOutSunEffect (0.5f, delegate() {
					ingameSkyBackground.DOFade (0f, 1f).SetId (tweenerId);
					ingameGridBackground.DOFade (0f, 1f).SetId (tweenerId);

				});

			}

		}

		public void switchToColorOutGame(float time = 1f){
			if (GameSystem.currentTheme == Themes.Theme2) {

				cancelTweening ();
				// The in-game fade hid the out-game sky and lit the stars; as for the result scene,
				// the sky comes back under the fading images and the stars go.
				outgameBackground.gameObject.SetActive (true);
				starEmitter.SetActive (false);
				cover.material.DOFloat (0f, "_Slide", time).SetId (tweenerId);
				fadeOutSunEffect (time);

				ingameSkyBackground.DOFade (0f, time).SetId (tweenerId);
				ingameGridBackground.DOFade (0f, time).SetId (tweenerId);
			}
		}

		public void switchToColorInGame(){
			
			ColorPack colorPack = Utils.randomOne(runtimeColors);
			currentRuntimeColor = colorPack;

			if (GameSystem.currentTheme == Themes.Theme1) {
				setBackgroundColor (colorPack.skyBackground, 1f);
				setPlatformColor (colorPack.platform, 0f);

			} else if (GameSystem.currentTheme == Themes.Theme2) {

				if (!repositioned) {
					repositioned = true;

					// Maps the SkylineMark's screen height onto the expanded canvas. For example,
					// with expandedHeight 1920 and viewPoint.y 540 on a 1080-pixel screen, height
					// is 960: the grid's top edge ends 960 below the top, and the sun sits at
					// local y -20.
					Transform camTransform = GameObject.FindGameObjectWithTag ("GroundCam").transform;
					Transform skylineMark = camTransform.Find ("SkylineMark");
					Vector3 viewPoint = camTransform.GetComponent<Camera> ().WorldToScreenPoint (skylineMark.position);

					float height = Device.expandedHeight * viewPoint.y / Screen.height;
					ingameGridBackground.GetComponent<RectTransform> ().offsetMax = new Vector2 (0f, -Device.expandedHeight + height);

					sunEmission.transform.localPosition = Vector3.up * (-Device.expandedHeight / 2f + height - 20);
				}

				switchToColor (colorPack, 0f);
				// The images start transparent, so fading them to 1 reveals the new colors over
				// the out-game sky.
				ingameSkyBackground.color = Utils.setAlpha(ingameSkyBackground.color, 0f);
				ingameGridBackground.color = Utils.setAlpha(ingameGridBackground.color, 0f);

				cover.material.DOFloat (0.6f, "_Slide", 1f).SetId (tweenerId);
				ingameSkyBackground.DOFade (1f, 1f).SetId (tweenerId);
				// Once the grid has faded in, the now-covered out-game sky is switched off, and
				// stars show only above graphics level 1.
				ingameGridBackground.DOFade (1f, 1f).SetId (tweenerId).OnComplete (()=>{
					fadeInSunEffect();
					outgameBackground.gameObject.SetActive(false);
					starEmitter.SetActive(GameSystem.graphicLevel > 1);
				});

			}

			// The third argument makes the delay ignore time scale; the shared id lets
			// cancelTweening stop the cycle before it starts.
			DOVirtual.DelayedCall(10, ()=>{
				switchToRandomColor(2f);
			},true).SetId(tweenerId);
		}

		public void switchToRandomColor(float time = 0f) {

			ColorPack colorPack = Utils.randomOne(runtimeColors);
			// Draws again until Equals reports a pack different from the current one.
			while (colorPack.Equals (currentRuntimeColor)) {
				colorPack = Utils.randomOne(runtimeColors);
			}
			currentRuntimeColor = colorPack;

			switchToColor (colorPack, time);

			// The coroutine waits 11 seconds and calls this method again, which starts the next
			// coroutine, so the 2-second blend ends well inside each wait.
			loopCoroutine = StartCoroutine (loopRandomRuntimeColor ());
		}

		IEnumerator loopRandomRuntimeColor(){
			yield return new WaitForSeconds(11f);

			switchToRandomColor(2f);
		}

		public void switchToComboColor(int comboIndex){

			cancelTweening ();

			// comboIndex indexes comboColors directly; cancelTweening stops the random cycle, and
			// resetToRuntimeColor restarts it.
			switchToColor (comboColors [comboIndex], 0f);
		}

		void cancelTweening(){
			if (loopCoroutine != null) {
				StopCoroutine (loopCoroutine);
				loopCoroutine = null;
			}

			DOTween.Kill (tweenerId);
		}

		public void resetToRuntimeColor(){
			// Puts the current runtime pack back instantly and restarts the 11-second cycle.
			setBackgroundColor (currentRuntimeColor.skyBackground, 0f);
			setPlatformColor (currentRuntimeColor.platform, 0f);

			loopCoroutine = StartCoroutine (loopRandomRuntimeColor ());
		}

		void switchToColor(ColorPack colorPack, float time = 0f){
			// Kills the whole group first, so a running blend cannot fight the new one over the
			// same materials; any tagged fades in progress stop as well.
			DOTween.Kill (tweenerId);
			setBackgroundColor (colorPack.skyBackground, time);
			setPlatformColor (colorPack.platform, time);
		}

		void setBackgroundColor(SkyBackground skyBackground, float time){
			if (GameSystem.currentTheme == Themes.Theme1) {
				if (time == 0f) {
					outgameBackground.material.SetColor ("_TopColor", skyBackground.top);
	                outgameBackground.material.SetColor ("_BottomColor", skyBackground.bottom);
	                currentBgColor = skyBackground;
	            } else {

					// Captures the starting color. Each step blends toward the target and stores
					// the result, so an interrupted blend leaves currentBgColor equal to what is
					// shown; at t = 0.5 it holds the midpoint.
					SkyBackground current = currentBgColor;

					DOVirtual.Float (0, 1, time, (float t) => {
	                    Color topColor = Color.Lerp (current.top, skyBackground.top, t);
	                    Color bottomColor = Color.Lerp (current.bottom, skyBackground.bottom, t);

						outgameBackground.material.SetColor ("_TopColor", topColor);
	                    outgameBackground.material.SetColor ("_BottomColor", bottomColor);

						currentBgColor = new SkyBackground(topColor, bottomColor);

					}).SetId (tweenerId).SetEase(Ease.Linear);

					
	        	}

			} else if (GameSystem.currentTheme == Themes.Theme2){
				// Theme2 tweens the image colors directly, and currentBgColor changes only on an
				// instant set.
				if (time == 0f) {
					currentBgColor = skyBackground;
					ingameSkyBackground.color = skyBackground.top;
					ingameGridBackground.color = skyBackground.bottom;
				
	            } else {
					ingameSkyBackground.DOColor (skyBackground.top, time).SetId (tweenerId).SetEase(Ease.Linear);
					ingameGridBackground.DOColor (skyBackground.bottom, time).SetId (tweenerId).SetEase(Ease.Linear);
				}
			}

		}

		void setPlatformColor(Color targetColor, float time){
			if (time == 0f) {
				foreach (Material material in listPlatformMaterial) {
					material.color = targetColor;
				}
				currentPlatformColor = targetColor;
			} else {
				// Same pattern as the background: blends from the captured color and records each
				// step, so every material in the list shares one color.
				Color oldColor = currentPlatformColor;
				DOVirtual.Float (0, 1, time, (float t) => {
				
					Color lerpColor = Color.Lerp (oldColor, targetColor, t);

					foreach (Material material in listPlatformMaterial) {
						material.color = lerpColor;
					}

					currentPlatformColor = lerpColor;
				}).SetId (tweenerId).SetEase(Ease.Linear);
			}
		}

		void fadeInSunEffect(){
			sunEmission.DOFade(1f, 2f).SetId(tweenerId);
			skylineEffect.DOFade(1f, 1.5f).SetDelay(0.5f).SetId(tweenerId);

			skylineBg.DOFade(0.5f, 1.5f).SetDelay(0.5f).SetId(tweenerId);
			sunlight.DOFade(0.8f, 1.5f).SetDelay(0.5f).SetId(tweenerId);
		}

		void fadeOutSunEffect(float time, TweenCallback callback = null){
			// The callback is attached only to the sunEmission fade, which lasts as long as the
			// others.
			sunEmission.DOFade(0f, time).OnComplete(callback).SetId(tweenerId);
			skylineEffect.DOFade(0f, time).SetId(tweenerId);
			skylineBg.DOFade(0f, time).SetId(tweenerId);
			sunlight.DOFade(0f, time).SetId(tweenerId);
		}

		public void createStarlights(){
			if (starlightGroup.childCount == 0) {
				starlightGroup.gameObject.SetActive (true);

				// The int range excludes 30, so between 15 and 29 stars are created, and only when
				// the group is empty.
				int quantity = Random.Range (15, 30);
				for (int i = 0; i < quantity; i++) {
					
					GameObject go = Instantiate (Resources.Load ("Starlight") as GameObject, starlightGroup);
					go.transform.localScale = Vector3.one * Random.Range(0.2f, 0.6f);
					// Positions are spread over the whole expanded canvas, centered on the group.
					go.transform.localPosition = new Vector2 (Random.Range(-Device.expandedWidth / 2f, Device.expandedWidth / 2f), Random.Range(-Device.expandedHeight / 2f, Device.expandedHeight / 2f));
				}
			}
		}

		Coroutine coroutineMeteorShower;

		public void createMeteorShower(){
			
			// The null check keeps a second shower coroutine from starting.
			if (coroutineMeteorShower == null) {
				coroutineMeteorShower = StartCoroutine (coroutineCreateMeteorShower ());
			}
		}

		IEnumerator coroutineCreateMeteorShower(){
			meteorGroup.gameObject.SetActive (true);
			// The wait object is reused; every 20 seconds, one or two meteors spawn, since the int
			// range excludes 3.
			WaitForSeconds waitTime = new WaitForSeconds (Meteor.timeToAppear);

			int quantity;

			while (true) {
				yield return waitTime;
				quantity = Random.Range (1, 3);
				for (int i = 0; i < quantity; i++) {
					createMeteor ();
					
				}
			}
		}

		void createMeteor(){
			Meteor meteor = new Meteor ();

			GameObject meteorObject = Instantiate(meteorPrefab);

			Transform meteorTransform = meteorObject.transform;
			meteorTransform.SetParent (meteorGroup);

			meteorTransform.localPosition = meteor.position;
			meteorTransform.localEulerAngles = Vector3.forward * meteor.rotation;
			meteorTransform.localScale = Vector3.one * meteor.scale;

			Transform trailTransform = meteorTransform.GetChild (0);

			// The trail's target local x is -2.5 expanded widths divided by scale, so in the
			// parent's units it travels about 2.5 widths at any scale; with width 1080 and scale
			// 0.5 the target is -5400. The meteor object is destroyed once the move completes.
			trailTransform.DOLocalMoveX (-Device.expandedWidth * 2.5f / meteor.scale, Random.Range(3.5f, 6f), false).SetDelay (meteor.delay).SetEase (Ease.Linear).OnComplete (delegate() {
				Destroy(meteorObject);
			});

		}

		internal void destroyStarLights(){
			// Destroy takes effect at the end of the frame, so childCount stays non-zero until
			// then.
			foreach (Transform starlight in starlightGroup) {
				Destroy (starlight.gameObject);
			}
			starlightGroup.gameObject.SetActive (false);
		}
		internal void destroyMeteorShower(){
			// Meteors are cleared only while a shower is running.
			if (coroutineMeteorShower != null) {
				StopCoroutine (coroutineMeteorShower);
				coroutineMeteorShower = null;

				foreach (Transform meteor in meteorGroup) {
					Destroy (meteor.gameObject);
				}
				meteorGroup.gameObject.SetActive (false);
			}
		}

		private void OnApplicationQuit(){
			//restore default sky color for color scene.
			setBackgroundColor (outGameSkyColor, 0f);
		}
	}

	/// <summary>
	/// Holds random settings for one meteor: it starts just past the right edge, at 0.51 of the
	/// expanded width from center, and between -0.1 and 0.7 of the expanded height.
	/// </summary>
	public class Meteor {
		internal const float timeToAppear = 20f;
		internal float delay;
		internal float scale;
		internal float rotation;
		internal Vector3 position;

		public Meteor () {

			// A delay of up to the full interval spreads each wave's meteors across the time
			// before the next wave.
			delay = Random.Range (0, timeToAppear);
			scale = Random.Range (0.2f, 0.6f);
			rotation = Random.Range (20f, 40f);
			position = new Vector3 (Device.expandedWidth * 0.51f, Random.Range(-0.1f, 0.7f) * Device.expandedHeight, 0);
		}
	}

}
