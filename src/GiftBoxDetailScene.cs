/*
 * Shows details for one of three box classes. setData chooses the title, sprite, localized
 * description, diamond range and the preview balls whose class is one above the box class. Opening
 * plays the appear animation. Back press or the back button plays the disappear animation, unloads
 * this scene and replays the challenge scene's appearance.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using QuaroNor;
using Lean.Localization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class GiftBoxDetailScene : MonoBehaviour, BackPressListener {
    public Text title;
	public Text diamondReward;
	public Text boxDescription;
	public Image box;
	public Transform listBalls;
	public Sprite boxPlatinum, boxGolden, boxSilver;
    public StartupAnimController startupAnimController;
	public GameObject ballPrefab;
	/// <summary>
	/// Indexed by the CLASS_ constants, so their order must match.
	/// </summary>
	readonly static string[] boxNames = new string[] { "PLATINUM BOX", "GOLDEN BOX", "SILVER BOX"};	
	public const int CLASS_PLATINUM = 0;
	public const int CLASS_GOLDEN = 1;
	public const int CLASS_SILVER = 2;
	void Start ()
	{
		startAppearanceEffect();
	}
 
	void Update () {
		
	}
	public bool onBackPress()
    {
        onClickButtonBack();
        return true;
    }
	
	public void onClickButtonBack()
	{
		startDisappearanceEffect(unloadScene);
	}

    private void startAppearanceEffect()
    {
        startupAnimController.doAppear(null);
    }

    private void startDisappearanceEffect(TweenCallback onComplete)
    {
        startupAnimController.doDisappear(onComplete);
    }
	void unloadScene()
    {
        FindObjectOfType<ChallengeScene>().startAppearanceEffect();
        SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/GiftBoxDetailScene");
    }
	void OnEnable()
    {
        BackPressHandler.addListener(this);
    }

    void OnDisable()
    {
        BackPressHandler.removeListener(this);
    }

	/// <summary>
	/// For example, boxClass 1 shows "GOLDEN BOX", the golden sprite and "200 - 300", and lists
	/// balls of class 2. Platinum values are the defaults; a class outside 0..2 returns before any
	/// UI change.
	/// </summary>
	public void setData(int boxClass)
	{
		if( boxClass != CLASS_PLATINUM && 
			boxClass != CLASS_GOLDEN && 
			boxClass != CLASS_SILVER) return;

		string boxName = boxNames[boxClass];
		title.text = boxName;
		box.sprite = boxPlatinum;

		string boxDescriptionKey = "platinum_box_description";
		int diamondMin = 350, diamondMax = 500;
		if(boxClass == CLASS_GOLDEN){
			diamondMin = 200;
			diamondMax = 300;
			box.sprite = boxGolden;
			boxDescriptionKey = "golden_box_description";
			boxDescription.text = LeanLocalization.GetTranslationText("golden_box_description");
		}else if(boxClass == CLASS_SILVER){
			diamondMin = 100;
			diamondMax = 150;
			box.sprite = boxSilver;
			boxDescriptionKey = "silver_box_description";
		}
		boxDescription.text = LeanLocalization.GetTranslationText(boxDescriptionKey);
		diamondReward.text = diamondMin + " - " + diamondMax;

		// Preview items are added on each call and never cleared, so calling this twice lists the
		// balls twice.
		List<BallData> balls = BallHelper.getListBallData();
		foreach(var ball in balls){
			if(ball.ballClass == boxClass+1){
				var item = Instantiate(ballPrefab, listBalls);
				// Sprites load from Resources under balls/preview/ by the ball's iconName, as in
				// SpinnerItem.
				item.GetComponent<Image>().sprite = Resources.Load<Sprite>("balls/preview/"+ball.iconName);
				item.SetActive(true);
			}
		}
	}
}
