/*
 * Drives the gameplay HUD: the score text, a song-progress bar with checkpoint stars, a diamond
 * counter, a combo group, and "seed" sprites that fly from the ball to those widgets. Awake finds
 * the score and start texts and measures the camera's visible world area, which later scales the
 * random midpoint of each seed flight. Seeds are cloned from prefab objects that readyToTap moves
 * to the ball. iTween then moves each clone and calls an onCompleteAnim* handler by name, which
 * updates the bar or the stars and destroys the clone. setAppearanceValues must run before moveIn
 * or moveOut, because both slide back to the X positions it caches.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using QuaroNor;
using TapBattle;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
	public class CanvasManager : MonoBehaviour, EventListener<ComboGainEvent>, EventListener<GameEvent>
	{
		/// <summary>
		/// Payload for iTween's completion callbacks. Star seeds store the checkpoint number in
		/// percent as a float, and onCompleteAnimStarSeed casts it back to int.
		/// </summary>
		private class AnimData
		{
			internal float percent;
			internal GameObject gameObject;
			
			internal AnimData(float percent, GameObject gameObject)
			{
				this.percent = percent;
				this.gameObject = gameObject;
			}
		}
		
		/// <summary>
		/// Running score; setPoint and Add1Point rewrite the score text each time it changes.
		/// </summary>
		private int m_point;
		[SerializeField] private Text score;
		[SerializeField] private Text textStart;
		public GameObject menu;
		[SerializeField] private GameObject diamond;
		[SerializeField] private GameObject checkPointProgress;
		[SerializeField] private GameObject progressSeedPrefab;
		[SerializeField] private GameObject starSeedPrefab;
		[SerializeField] private GameObject diamondSeedPrefab;
		[SerializeField] private GameObject comboGroup;
		[SerializeField] private Transform seedGroup;
		
		public GameManager gameManager;
		public Player player;

		public Text textIncreasedSpeed;

		/// <summary>
		/// Set by readyToTap and cleared by gettingReady; OnTouch starts a game only while it is
		/// true.
		/// </summary>
		private bool isReadyToTap;

		/// <summary>
		/// Width of the bar's Bg rect in local units, set by initProgressBar; it stays zero until
		/// then, so every percent-to-X conversion gives 0 before that call.
		/// </summary>
		private float checkPointProgressWidth;
		private Transform progressHandler;

		/// <summary>
		/// Full visible width and height of the orthographic camera in world units.
		/// </summary>
		private Vector3 worldSize;

		/// <summary>
		/// Makes readyToTap start the fakeSeed coroutine only once for this component.
		/// </summary>
		private bool isSeedInitialized = false;

		private float songProgressXIn;
		private float diamondGroupXIn;
		private float comboGroupXIn;
		
		/// <summary>
		/// Stops fadeOutMenu from starting the game twice; cleared on GameComplete and GameOver,
		/// and checked by startFadeInMenu.
		/// </summary>
		private bool fading;
		
		private int startingEndlessScore;
		
		static void Log(object message)
		{
			Utils.Log("CanvasManager", message);
		}

		void Awake()
		{
			m_point = 0;
			
			if (score == null)
				score = transform.Find("Score").GetComponent<Text>();

			score.text = m_point.ToString();

			if (textStart == null)
				textStart = GameObject.Find("TextStart").GetComponent<Text>();

			calculateDeviceSizeInWorldSize();
		}
		
		/// <summary>
		/// Call this while the widgets are at their on-screen spots: it records those X values,
		/// then pushes the widgets off screen.
		/// </summary>
		public void setAppearanceValues()
		{
			songProgressXIn = checkPointProgress.transform.localPosition.x;
			diamondGroupXIn = diamond.transform.localPosition.x;
			comboGroupXIn = comboGroup.transform.localPosition.x;
			setDisappeared();
		}

		public void setDisappeared()
		{
			checkPointProgress.SetActive(false);
			comboGroup.SetActive(false);
			diamond.SetActive(false);
			// The offsets are added to the current position, so the result depends on where each
			// widget is when this runs. The bar goes right by 0.7 expanded widths, and the diamond
			// and combo group go left by 0.5.
			checkPointProgress.transform.localPosition += Vector3.right * 0.7f * Device.expandedWidth;
			diamond.transform.localPosition += Vector3.right * -0.5f * Device.expandedWidth;
			comboGroup.transform.localPosition += Vector3.right * -0.5f * Device.expandedWidth;
		}

		public void moveIn()
		{
			checkPointProgress.SetActive(true);
			diamond.SetActive(true);

			// Slides back to the cached X over 0.3 s. The combo group stays inactive until its
			// tween starts after a 0.2 s delay, so it appears only as it begins to move.
			checkPointProgress.transform.DOLocalMoveX( songProgressXIn, 0.3f );
			
			diamond.transform.DOLocalMoveX(diamondGroupXIn, 0.3f);

			comboGroup.transform.DOLocalMoveX(comboGroupXIn, 0.3f).OnStart(() =>
			{
				comboGroup.SetActive(true);

			}).SetDelay(0.2f);
		}

		public void moveOut()
		{
			// Tweens to the same offsets setDisappeared uses. Only the diamond tween, delayed 0.2
			// s, triggers setDisappeared on completion, which deactivates all three widgets.
			checkPointProgress.transform.DOLocalMoveX(songProgressXIn + 0.7f * Device.expandedWidth, 0.3f );
			comboGroup.transform.DOLocalMoveX(comboGroupXIn - 0.5f * Device.expandedWidth, 0.3f );
			diamond.transform.DOLocalMoveX(diamondGroupXIn - 0.5f * Device.expandedWidth, 0.3f ).SetDelay(0.2f).OnComplete(()=>
			{
				setDisappeared();
			});

		}
		
		/// <summary>
		/// Places the first two checkpoint markers along the bar. Each checkpoint time is the
		/// midpoint between the checkpoint note and the next note, divided by the last note time
		/// plus 1. Example: notes at 10 and 12 give 11; with a last note at 99 the ratio is 11/100
		/// = 0.11, and a 500-wide bar puts the marker at x = 55.
		/// </summary>
		internal void initProgressBar()
		{
			checkPointProgressWidth = checkPointProgress.transform.Find("Bg").GetComponent<RectTransform>().sizeDelta.x;

			Log("checkPoint width = " + checkPointProgressWidth);
			
			progressHandler = checkPointProgress.transform.Find("Handler");

			var checkPoints = gameManager.mainTrack.checkPoints;

			var notes = gameManager.mainTrack.notes;
			
			// Needs at least two checkpoint indices, each with a following note; the third marker
			// child is not moved here.
			for(int i = 0; i < 2; i++)
			{
				var checkIdx = checkPoints[i];

				var checkPointTime = (notes[checkIdx].time + notes[checkIdx + 1].time) / 2;

				var percentRatio = checkPointTime / (notes[notes.Count - 1].time + 1);
				
				Log("startTime = " + checkPointTime + ", percent + " + percentRatio);

				var pos = checkPointProgress.transform.Find("CheckPoint").GetChild(i);

				var temp = pos.localPosition;

				temp.x = percentRatio * checkPointProgressWidth;

				pos.localPosition = temp;
			}
		}

		/// <summary>
		/// orthographicSize is half the visible height. With size 5 and aspect 0.5625 this gives
		/// 5.625 by 10.
		/// </summary>
		private void calculateDeviceSizeInWorldSize()
		{
			var camera = GetComponentInParent<Camera>();
			worldSize = new Vector3(2 * camera.orthographicSize * camera.aspect,
									2 * camera.orthographicSize, 0);
			print("worldSize = " + worldSize);
		}

		public void OnEvent(GameEvent newEvent)
		{
			// On game end, hide the score and menu, destroy every seed clone, and clear fading so
			// the next tap can start a new game.
			if(newEvent.EventName.Equals("GameComplete") || newEvent.EventName.Equals("GameOver"))
			{
				score.gameObject.SetActive(false);
				menu.SetActive(false);
				
				// Destroy takes effect at the end of the frame, so childCount and the indices stay
				// valid while the loop visits every child.
				for(int i = 0; i < seedGroup.childCount;i++)
				{
					Destroy(seedGroup.GetChild(i).gameObject);
				}
				fading = false;
			}
			else if (newEvent.EventName.Equals("GameContinue"))
			{
				menu.SetActive(true);
				// GameContinue brings the menu back and whitens the stars already reached.
				setProgressStar(gameManager.getCheckpoint());
			}
		}

		public void OnEvent(ComboGainEvent newEvent)
		{
			if (newEvent.combo > 0)
			{
				GetComponent<ComboDirector>().fadeInComboGreeting("Great");
			}
		}

		/// <summary>
		/// Paired with OnDisable so that input and game events stop reaching a disabled object.
		/// </summary>
		void OnEnable()
		{
			InputTouch.OnTouchLeft += OnTouch;
			InputTouch.OnTouchRight += OnTouch;
			EventRegister.StartEventListener<GameEvent>( this );
			EventRegister.StartEventListener<ComboGainEvent>( this );
		}

		void OnDisable()
		{
			InputTouch.OnTouchLeft -= OnTouch;
			InputTouch.OnTouchRight -= OnTouch;
			EventRegister.StopEventListener<GameEvent>( this );
			EventRegister.StopEventListener<ComboGainEvent>( this );
		}

		/// <summary>
		/// Both left and right touches land here. Touches are ignored while playing. When the HUD
		/// is ready and a key or the left mouse button is down, the game starts through
		/// fadeOutMenu.
		/// </summary>
		void OnTouch()
		{
			if (GameManager.isPlaying)
			{
				return;
			}
			if (isReadyToTap)
			{
				if (Input.anyKeyDown || Input.GetMouseButton (0))
				{
					score.gameObject.SetActive(true);
					fadeOutMenu();
					showComboGroup();
				}
			}
		}
		
		public void hideScore()
		{
			score.gameObject.SetActive(false);
		}

		public void showScore()
		{
			score.gameObject.SetActive(true);
		}
		
		public void showComboGroup()
		{
			comboGroup.SetActive(true);
		}

		public void hideComboGroup()
		{
			comboGroup.SetActive(false);
		}

		void Start()
		{
			textStart.gameObject.SetActive(true);
			score.gameObject.SetActive(false);

			// White trail on a fully transparent image; see setSeedColor.
			setSeedColor(Color.white);
		}
		
		/// <summary>
		/// Kills the tween with id 999000 (the menu fade-in from startFadeInMenu) so the two fades
		/// don't fight, then fades to 0 over 0.3 s.
		/// </summary>
		private void fadeOutMenu()
		{
			if (fading) return;
			fading = true;
			gameManager.OnGameStart();
			DOTween.Kill(999000);
			menu.GetComponent<CanvasGroup>().DOFade(0, 0.3f);
		}

		/// <summary>
		/// If a fade-out is already running, this only re-arms tapping. Otherwise it fades the menu
		/// in after 0.1 s and arms tapping when that tween starts.
		/// </summary>
		public void startFadeInMenu()
		{
			if (fading)
			{
				readyToTap();
			}
			else
			{
				gameObject.SetActive(true);
				menu.GetComponent<CanvasGroup>().DOFade(1, 0.3f).SetId(999000).SetDelay(0.1f).OnStart(() =>
				{
					readyToTap();
				});
			}
		}
		
		public void hideOnEndlessMode()
		{
			checkPointProgress.SetActive(false);
		}

		public void Add1Point()
		{
			// Each hit adds 1 plus the combo sound index; with an index of 3 the score grows by 4.
			var points = 1 + gameManager.comboSoundIndex;

			m_point += points;
			score.text = m_point.ToString();
		}

		public int getPoint()
		{
			return m_point;
		}

		public void setPoint(int point)
		{
			m_point = point;
			score.text = m_point.ToString();
		}
		
		/// <summary>
		/// Moving and scaling the prefab objects themselves means every later Instantiate clone
		/// starts at the ball with that scale: 0.2 for progress and star seeds, 0.1 for diamonds.
		/// </summary>
		internal void readyToTap()
		{
			progressSeedPrefab.transform.localPosition = player.relativeBallPosition;
			progressSeedPrefab.transform.localScale = Vector3.one * 0.2f;

			if (!isSeedInitialized)
			{
				isSeedInitialized = true;
				StartCoroutine(fakeSeed());
			}
			starSeedPrefab.transform.localPosition = player.relativeBallPosition;
			starSeedPrefab.transform.localScale = Vector3.one * 0.2f;

			diamondSeedPrefab.transform.localPosition = player.relativeBallPosition;
			diamondSeedPrefab.transform.localScale = Vector3.one * 0.1f;
			
			isReadyToTap = true;
		}

		/// <summary>
		/// Spawns one nearly invisible seed (alpha 0.01) on a fixed path. Its trail is off for the
		/// first 0.5 s, and the seed is destroyed at 1.1 s, after its 1 s move ends.
		/// </summary>
		IEnumerator fakeSeed()
		{
			yield return new WaitForSeconds(0.1f);
			var seed = Instantiate(progressSeedPrefab, seedGroup, false);
			var targetPath = new Vector3[] {
				Vector3.zero,
				Vector3.left * 10,
				(Vector3.left + Vector3.down) * 10
			};
			iTween.MoveTo(seed, iTween.Hash("path", targetPath,
				"time", 1.0f, "easeType", iTween.EaseType.easeOutSine));
			Destroy(seed, 1.1f);
			seed.GetComponent<Image>().DOFade(0.01f, 0.0f);
			seed.GetComponent<TrailRenderer>().enabled = false;
			
			yield return new WaitForSeconds(0.5f);
			seed.GetComponent<TrailRenderer>().enabled = true;
		}
		
		/// <summary>
		/// With effects on, a seed flies to the progress handler and the bar update waits for its
		/// completion callback; otherwise the bar updates at once. Zero becomes 0.01, so
		/// setValueToProgressBar takes its animated branch instead of snapping to empty.
		/// </summary>
		internal void createProgressSeed(float percent)
		{
			if (GameSystem.graphicLevel > 0 && GameSystem.instance.scoreGainEffect)
			{
				if (percent == 0)
				{
					percent = 0.01f;
				}
			
				GameObject seedObject = Instantiate(progressSeedPrefab, seedGroup, false);
				Transform seed = seedObject.transform;
				
				seed.GetComponent<Image>().DOFade(0.8f, 0.1f);

				float time = Random.Range(0.8f, 1.2f);
				// The midpoint lies within ±0.44 of the world width sideways and 0.2 to 0.4 of the
				// height above the spawn point. Example: with a width of 5.625, x shifts by up to
				// about ±2.48.
				Vector3 posIn = new Vector3(
					Random.Range(-0.22f, 0.22f) * 2 * worldSize.x + seed.position.x,
					Random.Range(0.2f, 0.4f) * worldSize.y + seed.position.y,
					Random.Range(-0.5f, 0.5f) + seed.position.z);
				Vector3[] targetPath = { posIn, progressHandler.position };
			
				seed.DOScale(1, 0.5f);
				iTween.MoveTo(seedObject, iTween.Hash("path", targetPath, "time", time,
					"easeType", iTween.EaseType.easeOutSine,
					"oncompletetarget", gameObject, 
					"onComplete", "onCompleteAnimProgressSeed",
					"oncompleteparams", new AnimData( percent, seedObject )));
			}
			else
			{
				setValueToProgressBar(percent);
			}
		}

		/// <summary>
		/// checkpoint is 1-based: the star handler uses checkpoint - 1 as a child index, while the
		/// fallback finds "CheckPoint N" by name across the scene.
		/// </summary>
		internal void createCheckPointSeed(int checkpoint)
		{
			if (GameSystem.graphicLevel > 0 && GameSystem.instance.scoreGainEffect)
			{
				GameObject seedObject = Instantiate(starSeedPrefab, seedGroup, false);
				Transform seed = seedObject.transform;
				seed.GetComponent<Image>().DOFade(1, 0.2f);
				
				float time = Random.Range(0.8f, 1.2f);
				Vector3 posIn = new Vector3(
					Random.Range(-0.22f, 0.22f) * 2*worldSize.x + seed.position.x,
					Random.Range(0.2f, 0.4f) * worldSize.y + seed.position.y, 
					Random.Range(-0.5f, 0.5f) + seed.position.z);

				var pos = GameObject.Find("CheckPoint " + checkpoint).transform.position;
				Vector3[] targetPath = { posIn, pos };
				
				seed.DOScale(1, 0.5f);
				iTween.MoveTo(seedObject, iTween.Hash("path", targetPath, "time",
					time, "easeType", iTween.EaseType.easeOutSine, 
					"oncompletetarget", gameObject, 
					"onComplete", "onCompleteAnimStarSeed",
					"oncompleteparams", new AnimData( checkpoint, seedObject )));
			}
			else
			{
				GameObject.Find("CheckPoint " + checkpoint).GetComponent<Image>().color = Color.white;
			}
		}

		/// <summary>
		/// No fallback when effects are off; this only animates, and the score value is changed
		/// elsewhere.
		/// </summary>
		internal void createPointSeed()
		{
			if (GameSystem.graphicLevel > 0 && GameSystem.instance.scoreGainEffect)
			{
				GameObject seedObject = Instantiate(progressSeedPrefab, seedGroup, false);
				Transform seed = seedObject.transform;
				seed.GetComponent<Image>().DOFade(0.8f, 0.1f);
				
				float time = Random.Range(0.8f, 1.2f);
				Vector3 posIn = new Vector3(
					Random.Range(-0.22f, 0.22f) * 2*worldSize.x + seed.position.x,
					Random.Range(0.2f, 0.4f) * worldSize.y + seed.position.y, 
					Random.Range(-0.5f, 0.5f) + seed.position.z);
				Vector3[] targetPath = { posIn, score.transform.position };
				
				seed.DOScale(1, 0.5f);
				iTween.MoveTo(seedObject, iTween.Hash("path", targetPath, "time",
						time, "easeType", iTween.EaseType.easeOutSine, "oncompletetarget", gameObject, 
						"onComplete", "onCompleteAnimPointSeed",
						"oncompleteparams", new AnimData( 0, seedObject )));
			}
		}
		
		/// <summary>
		/// Fades the arrived seed out over 0.5 s, then destroys it.
		/// </summary>
		private void onCompleteAnimPointSeed(AnimData data)
		{
			data.gameObject.GetComponent<Image>()
			.DOFade(0, 0.5f).OnComplete(() =>
			{
				Destroy(data.gameObject);
			});
		}
		
		/// <summary>
		/// Passes the seed GameObject itself as the callback parameter instead of an AnimData,
		/// matching the signature of onCompleteAnimDiamondSeed.
		/// </summary>
		internal void createDiamondSeed()
		{
			if (GameSystem.graphicLevel > 0 && GameSystem.instance.scoreGainEffect)
			{
				GameObject seedObject = Instantiate(diamondSeedPrefab, 
					seedGroup, false);
				Transform seed = seedObject.transform;
			
				seed.GetComponent<Image>().DOFade(1, 0.2f);
			
				float time = Random.Range(0.8f, 1.2f);
				Vector3 posIn = new Vector3(
					Random.Range(-0.22f, 0.22f) * 2*worldSize.x + seed.position.x,
					Random.Range(0.2f, 0.4f) * worldSize.y + seed.position.y, 
					Random.Range(-0.5f, 0.5f) + seed.position.z);

				var pos = diamond.transform.Find("Icon").position;
				Vector3[] targetPath = { posIn, pos };
			
				seed.DOScale(0.8f, 0.5f);
				iTween.MoveTo(seedObject, iTween.Hash("path", targetPath, "time", time,
					"easeType", iTween.EaseType.easeOutSine, "oncompletetarget", gameObject, 
					"onComplete", "onCompleteAnimDiamondSeed",
					"oncompleteparams", seedObject));
			}
		}

		internal void gettingReady()
		{
			isReadyToTap = false;
		}
		
		/// <summary>
		/// The bar fill changes as the seed arrives; the seed lingers 0.3 s before it is destroyed.
		/// </summary>
		private void onCompleteAnimProgressSeed(AnimData data)
		{
			Destroy(data.gameObject, 0.3f);

			setValueToProgressBar(data.percent);
		}

		/// <summary>
		/// Whitens the reached star, shrinks the star seed away, and sends two diamond clones from
		/// the star to the diamond icon, the second 0.3 s after the first.
		/// </summary>
		private void onCompleteAnimStarSeed(AnimData data)
		{
			var pos = checkPointProgress.transform.Find("CheckPoint").GetChild((int)data.percent - 1);
			
			pos.GetComponent<Image>().color = Color.white;
			
			data.gameObject.transform.DOScale(0.1f, 0.5f).OnComplete(() =>
			{
				Destroy(data.gameObject);
			});
			
			for (int i = 0; i < 2; i++)
			{
				var diamondObject = Instantiate(diamondSeedPrefab, seedGroup, false);
				var diamondSeed = diamondObject.transform;

				diamondSeed.position = pos.transform.position;
			
				diamondSeed.GetComponent<Image>().DOFade(1, 0.2f);
			
				var endPos = diamond.transform.Find("Icon").position;
			
				diamondSeed.DOScale(0.6f, 0.5f);
				// diamondSeed and diamondObject are declared inside the loop, so each closure
				// holds its own clone.
				diamondSeed.DOMove(endPos, 1).SetDelay(i * 0.3f).OnComplete(() =>
				{
					diamondSeed.DOScale(0.1f, 0.5f).OnComplete(() =>
					{
						Destroy(diamondObject);
					});
				});
			}
		}

		private void onCompleteAnimDiamondSeed(GameObject seedObject)
		{
			seedObject.transform.DOScale(0.6f, 0.3f);
			seedObject.GetComponent<Image>()
				.DOFade(0, 0.5f).OnComplete(() =>
				{
					Destroy(seedObject);
				});
		}

		/// <summary>
		/// At exactly 0 or 1 the handler snaps and the fill equals percent. Otherwise the fill is
		/// padded by 13 units at each end: width 500 and percent 0.1 give (50 + 13) / 526 ≈ 0.12,
		/// while 0.5 stays 0.5. The handler also slides over 0.4 s and shrinks from 2x to 1x over 1
		/// s.
		/// </summary>
		public void setValueToProgressBar(float percent)
		{
			var fill = checkPointProgress.transform.Find("Cover").GetComponent<Image>();
			var width = percent * checkPointProgressWidth;

			float fillAmount;
			if (percent == 0 || percent == 1)
			{
				fillAmount = percent;
				progressHandler.localPosition = new Vector3(percent * checkPointProgressWidth,
					0, 0);
			}
			else
			{
				fillAmount = (width + 13) / (checkPointProgressWidth + 26);
				progressHandler.DOLocalMoveX(percent * checkPointProgressWidth, 0.4f);
				progressHandler.localScale = Vector3.one * 2;
				progressHandler.DOScale(Vector3.one, 1);
			}
			
			fill.fillAmount = fillAmount;
		}

		public void setProgressStar(int checkpoint)
		{
			// checkpoint must not exceed the number of marker children.
			for (int i = 0; i < checkpoint; i++)
			{
				var pos = checkPointProgress.transform.Find("CheckPoint").GetChild(i);

				pos.GetComponent<Image>().color = Color.white;
			}
		}

		public void resetProgressStar()
		{
			for (int i = 0; i < 3; i++)
			{
				var pos = checkPointProgress.transform.Find("CheckPoint").GetChild(i);

				// Returns all three stars to the unreached grey.
				pos.GetComponent<Image>().color = new Color(145 / 255f, 145 / 255f, 145 / 255f);
			}
		}

		public void hideCheckpointStar()
		{
			for (int i = 0; i < 3; i++)
			{
				var pos = checkPointProgress.transform.Find("CheckPoint").GetChild(i);
				pos.gameObject.SetActive(false);
			}
		}

		public void setDiamondText(int x)
		{
			// Child 1 of the diamond group holds the count text; the forced rect update applies
			// the layout change right away.
			diamond.transform.GetChild(1).GetComponent<Text>().text = x.ToString();
			diamond.GetComponent<RectTransform>().ForceUpdateRectTransforms();
		}

		internal void cacheEndlessScore()
		{
			// Paired with setCachedEndlessScore, which restores this value and its text.
			startingEndlessScore = m_point;
		}

		internal void setCachedEndlessScore()
		{
			setPoint(startingEndlessScore);
		}

		internal void showIncreasedSpeed(float currentSpeedPercent)
		{
			// Example: 1.25 shows "Speed + 25%"; the int cast truncates, so 1.259 also shows 25%.
			textIncreasedSpeed.text = "Speed + " + (int)((currentSpeedPercent - 1) * 100) + "%";
			textIncreasedSpeed.gameObject.SetActive(true);
			// Seven 0.5 s yoyo loops make the text blink. The odd count ends at alpha 0, so the
			// completion handler hides the text and snaps alpha back to 1 for the next call.
			textIncreasedSpeed.DOFade(0, 0.5f).SetLoops(7, LoopType.Yoyo).OnComplete(() =>
				{
					textIncreasedSpeed.gameObject.SetActive(false);
					textIncreasedSpeed.DOFade(1, 0);
				});
		}

		internal void hideSongProgressBar()
		{
			// Hiding fades over 1 s, but showSongProgressBar sets alpha to 1 at once.
			checkPointProgress.GetComponent<CanvasGroup>().DOFade(0, 1);
		}

		internal void showSongProgressBar()
		{
			checkPointProgress.GetComponent<CanvasGroup>().alpha = 1;
		}

		/// <summary>
		/// Changes the prefab, so only clones instantiated afterwards get the new color.
		/// </summary>
		internal void setSeedColor(Color color)
		{
			progressSeedPrefab.GetComponent<Image>().color = Utils.setAlpha(color, 0);
			var trailRenderer = progressSeedPrefab.GetComponent<TrailRenderer>();
			trailRenderer.startColor = color;
			trailRenderer.endColor = color;
		}
	}
}
