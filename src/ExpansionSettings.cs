/*
 * Drives a settings screen for ball, length and effect options. Start zooms the panel in, copies
 * stored PlayerPrefs values into the length sliders, effect toggles and delta-time dropdown, and
 * runs the two length handlers once; only after that does it look up the GameManager and Player.
 * Each UI handler saves its value to PlayerPrefs and updates its label. Where the matching scene
 * object or singleton exists, the handler also pushes the value there at once. Closing zooms the
 * panel out, unloads the settings scene, has the GameManager refresh its platforms and saves
 * PlayerPrefs.
 */
using UnityEngine;

using DG.Tweening;
using UnityEngine.UI;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine.SceneManagement;

public class ExpansionSettings : MonoBehaviour {
 
    /// <summary>
    /// Panel animated by the zoom-and-fade effects when the screen opens and closes.
    /// </summary>
    public Transform root;
    /// <summary>
    /// Labels showing slider values; each handler picks the format, such as one decimal, three
    /// decimals or a percent sign.
    /// </summary>
    public Text textHeadLength;
    public Text textTailLength;
    public Text textDecrementPerPlatformHead;
    public Text textDecrementPerSecondHead;
    public Text textDecrementPerPlatformTail;
    public Text textDecrementPerSecondTail;
    public Text textBasicLength;
    public Text textSpeedOnJump;
    public Text textDeltaTime;
    public Text textBallSize;

    /// <summary>
    /// Overlays switched by onToggleExpansionDecrement: for each head and tail pair, the overlay of
    /// the mode not selected is shown and the other is hidden.
    /// </summary>
    public GameObject    disablingDecrementByPlatformHead;
    public GameObject    disablingDecrementByTimeHead;
    public GameObject    disablingDecrementByPlatformTail;
    public GameObject    disablingDecrementByTimeTail;

    public Slider    sliderHeadLength;
    public Slider    sliderTailLength;
    public Slider    sliderDerementPerPlatformHead;
    public Slider    sliderDecrementPerSecondHead;
    public Slider    sliderDerementPerPlatformTail;
    public Slider    sliderDecrementPerSecondTail;
    public Slider    sliderBasicLength;
    public Slider    sliderSpeedOnJump;
    public Slider    sliderDeltaTime;
    public Slider    sliderBallSize;

    /// <summary>
    /// Of each head and tail pair, only the ByPlatform toggle's isOn is read. The selected mode's
    /// toggle is made non-interactable and its partner interactable.
    /// </summary>
    public Toggle    toggleDecrementByPlatformHead;
    public Toggle    toggleDecrementByTimeHead;
    public Toggle    toggleDecrementByPlatformTail;
    public Toggle    toggleDecrementByTimeTail;

    [Space(10)]
    public Toggle togglePerfectPointAnim;
    public Toggle toggleBgLine;
    public Toggle toggleScoreGainEffect;
    public Toggle toggleJumpEffect;
    public Toggle toggleBallTrail;
    public Toggle toggleMeteorCube;
    public Toggle toggleBgStarlight;
    public Dropdown dropdownDeltaTime;

    /// <summary>
    /// Both are found in Start after setupInitialValue has run, and every use below is
    /// null-checked. While a reference is null, a handler only saves prefs and updates labels.
    /// </summary>
    GameManager gameManager;
    Player      player;

	void Start () {
        fadeIn();
        setupInitialValue();

        gameManager = FindObjectOfType<GameManager>();
        player =  FindObjectOfType<QuaroNor.UI.Player>();
    }
	
    /// <summary>
    /// Reads each stored setting with its default (lengths 1.0, effects on, delta-time index 0) and
    /// puts it into the UI. It then runs the head and tail handlers so their labels show the loaded
    /// values.
    /// </summary>
    private void setupInitialValue() {
        var headLength                        = PlayerPrefs.GetFloat("headLength", 1.0f);
        var tailLength                        = PlayerPrefs.GetFloat("tailLength", 1.0f);
        // Booleans are stored as ints with 1 for on, so any other stored value reads as off.
        var perfectPointAnim                  = PlayerPrefs.GetInt("perfect_point_anim", 1) == 1;
        var ingameBgLine = PlayerPrefs.GetInt("ingame_bg_line", 1) == 1;
        var scoreGainEffect = PlayerPrefs.GetInt("score_gain_effect", 1) == 1;
        var jumpEffect                        = PlayerPrefs.GetInt("jump_effect", 1) == 1;
        var ballTrail                         = PlayerPrefs.GetInt("ingame_ball_trail", 1) == 1;
        var meteorCube                         = PlayerPrefs.GetInt("ingame_meteor_cube", 1) == 1;
        var bgStarLight                         = PlayerPrefs.GetInt("bg_starlight", 1) == 1;
        var movingDeltaTimeIndex              = PlayerPrefs.GetInt("moving_delta_time", 0);

        sliderHeadLength.value                          = headLength;
        sliderTailLength.value                          = tailLength;
        togglePerfectPointAnim.isOn = perfectPointAnim;
        toggleBgLine.isOn = ingameBgLine;
        toggleScoreGainEffect.isOn = scoreGainEffect;
        toggleJumpEffect.isOn = jumpEffect;
        toggleBallTrail.isOn = ballTrail;
        toggleMeteorCube.isOn = meteorCube;
        toggleBgStarlight.isOn = bgStarLight;
        dropdownDeltaTime.value = movingDeltaTimeIndex;

        // The length handlers also write the loaded values back to prefs unchanged; a default 1.0
        // shows as "1.0".
        applyInitValue();
    }

    private void applyInitValue() {
        onHeadLengthChanged(sliderHeadLength);
        onTailLengthChanged(sliderTailLength);
    }
    
    private void fadeIn() {
        TransformEffect.zoomAndFadeIn(root);
    }

    /// <summary>
    /// Each effect toggle saves 1 or 0 under its key. If the GameSystem singleton exists, the new
    /// value is applied to it straight away.
    /// </summary>
    public void onTogglePerfectPointAnim(Toggle toggle) {
        PlayerPrefs.SetInt("perfect_point_anim", toggle.isOn ? 1 : 0);
        if (GameSystem.instance != null) {
            GameSystem.instance.perfectPointAnim = toggle.isOn;
        }
    }

    public void onToggleBgLine(Toggle toggle) {
        PlayerPrefs.SetInt("ingame_bg_line", toggle.isOn ? 1 : 0);
        if (GameSystem.instance != null) {
            GameSystem.instance.bgLine = toggle.isOn;
        }
    }
    public void onToggleScoreGainEffect(Toggle toggle) {
        PlayerPrefs.SetInt("score_gain_effect", toggle.isOn ? 1 : 0);
        if (GameSystem.instance != null) {
            GameSystem.instance.scoreGainEffect = toggle.isOn;
        }
    }
    public void onToggleJumpEffect(Toggle toggle) {
        PlayerPrefs.SetInt("jump_effect", toggle.isOn ? 1 : 0);
        if (GameSystem.instance != null) {
            GameSystem.instance.jumpEffect = toggle.isOn;
        }
    }
    public void onToggleBallTrail(Toggle toggle) {
        PlayerPrefs.SetInt("ingame_ball_trail", toggle.isOn ? 1 : 0);
        if(GameSystem.instance != null) {
            GameSystem.instance.ballTrail = toggle.isOn;
        }
    }
    /// <summary>
    /// Only saved; this handler applies nothing to a running object.
    /// </summary>
    public void onToggleMeteorCube(Toggle toggle) {
        PlayerPrefs.SetInt("ingame_meteor_cube", toggle.isOn ? 1 : 0);
    }

    /// <summary>
    /// Besides saving the choice, the starlight and the meteor shower are created or destroyed at
    /// once through GradientController when it exists.
    /// </summary>
    public void onToggleBgStarlight(Toggle toggle) {
        PlayerPrefs.SetInt("bg_starlight", toggle.isOn ? 1 : 0);
        if (GradientController.instance != null) {
            if (toggle.isOn) {
                GradientController.instance.createStarlights();
                GradientController.instance.createMeteorShower();
            } else {
                GradientController.instance.destroyStarLights();
                GradientController.instance.destroyMeteorShower();
            }
        }
    }

    /// <summary>
    /// The dropdown index itself is stored and passed on as GameSystem.deltaTime, not a time value
    /// taken from the option text.
    /// </summary>
    public void onDeltaTimeChanged() {
        var index = dropdownDeltaTime.value;
        PlayerPrefs.SetInt("moving_delta_time", index);
        if (GameSystem.instance != null) {
            print("game system delta time = " + index);
            GameSystem.instance.deltaTime = index;
        }
    }

    /// <summary>
    /// Sets both the base and the current head length on the GameManager. The label shows one
    /// decimal, so 1.26 shows as "1.3" while the full value is saved.
    /// </summary>
    public void onHeadLengthChanged(Slider slider) {
        if(gameManager != null) {
            gameManager.headLength = slider.value;
            gameManager.currentHeadLength = slider.value;
        }
        PlayerPrefs.SetFloat("headLength", slider.value);
        textHeadLength.text = slider.value.ToString("0.0");
    }

    public void onTailLengthChanged(Slider slider) {
        if(gameManager != null) {
            gameManager.tailLength = slider.value;
            gameManager.currentTailLength = slider.value;
        }
        PlayerPrefs.SetFloat("tailLength", slider.value);
        textTailLength.text = slider.value.ToString("0.0");
    }

    /// <summary>
    /// The decrement handlers store the full value and show three decimals, so 0.0456 shows as
    /// "0.046".
    /// </summary>
    public void onDecrementPerPlatformHeadChanged(Slider slider) {
        if(gameManager != null) {
            gameManager.decrementPerPlatformHead = slider.value;
        }
        PlayerPrefs.SetFloat("decrementPerPlatformHead", slider.value);
        textDecrementPerPlatformHead.text = slider.value.ToString("0.000");
    }

    public void onDecrementPerSecondHeadChanged(Slider slider) {
        if(gameManager != null) {
            gameManager.decrementPerSecondHead = slider.value;
        }
        PlayerPrefs.SetFloat("decrementPerSecondHead", slider.value);
        textDecrementPerSecondHead.text = slider.value.ToString("0.000");
    }

    public void onDecrementPerPlatformTailChanged(Slider slider) {
        if(gameManager != null) {
            gameManager.decrementPerPlatformTail = slider.value;
        }
        PlayerPrefs.SetFloat("decrementPerPlatformTail", slider.value);
        textDecrementPerPlatformTail.text = slider.value.ToString("0.000");
    }

    public void onDecrementPerSecondTailChanged(Slider slider) {
        if(gameManager != null) {
            gameManager.decrementPerSecondTail = slider.value;
        }
        PlayerPrefs.SetFloat("decrementPerSecondTail", slider.value);
        textDecrementPerSecondTail.text = slider.value.ToString("0.000");
    }

    /// <summary>
    /// The raw slider value goes to the Player and is shown with a percent sign, so 15 shows as
    /// "15%".
    /// </summary>
    public void onJumpSpeedChanged(Slider slider) {
        if(player != null) {
            player.setAdditionalSpeedOnJump(slider.value);
        }
        PlayerPrefs.SetFloat("speedOnJump", slider.value);
        textSpeedOnJump.text = slider.value.ToString() + "%";
    }

    /// <summary>
    /// Re-reads both ByPlatform toggles on every call and sets head and tail independently. When a
    /// ByPlatform toggle is on, that toggle is locked, its ByTime partner unlocked, the ByTime
    /// overlay shown and the GameManager set to decrease by platform. When it is off, all of this
    /// is reversed.
    /// </summary>
    public void onToggleExpansionDecrement() {
        print("toggleDecrementByPlatformHead.isOn = " + toggleDecrementByPlatformHead.isOn);

        if (toggleDecrementByPlatformHead.isOn) {
            toggleDecrementByPlatformHead.interactable     = false;
            toggleDecrementByTimeHead.interactable         = true;

            disablingDecrementByPlatformHead.SetActive(false);
            disablingDecrementByTimeHead.SetActive(true);

            if(gameManager != null) {
                gameManager.headExpansionDecreaseByPlatform = true;
            }
            // The pref stores 0 while decrease-by-platform is on and 1 while it is off, the
            // reverse of the GameManager flag; the same encoding is used for the tail.
            PlayerPrefs.SetInt("headExpansionDecreaseByPlatform", 0);
        } else {
            toggleDecrementByPlatformHead.interactable = true;
            toggleDecrementByTimeHead.interactable = false;

            disablingDecrementByPlatformHead.SetActive(true);
            disablingDecrementByTimeHead.SetActive(false);

            if(gameManager != null) {
                gameManager.headExpansionDecreaseByPlatform    = false;
            }
            PlayerPrefs.SetInt("headExpansionDecreaseByPlatform", 1);
        }

        print("toggleDecrementByPlatformTail.isOn = " + toggleDecrementByPlatformTail.isOn);

        if(toggleDecrementByPlatformTail.isOn) {
            toggleDecrementByPlatformTail.interactable   = false;
            toggleDecrementByTimeTail.interactable      = true;

            disablingDecrementByPlatformTail.SetActive(false);
            disablingDecrementByTimeTail.SetActive(true);

            if(gameManager != null) {                
                gameManager.tailExpansionDecreaseByPlatform = true;
            }
            PlayerPrefs.SetInt("tailExpansionDecreaseByPlatform", 0);

        } else {
            toggleDecrementByPlatformTail.interactable   = true;
            toggleDecrementByTimeTail.interactable   = false;

            disablingDecrementByPlatformTail.SetActive(true);
            disablingDecrementByTimeTail.SetActive(false);

            if(gameManager != null) {
                gameManager.tailExpansionDecreaseByPlatform    = false;
            }
            PlayerPrefs.SetInt("tailExpansionDecreaseByPlatform", 1);
        }
    }

    /// <summary>
    /// Stores 0 when the toggle is on and 1 when it is off.
    /// </summary>
    public void onToggleTestMode(Toggle toggleTestMode) {
        if(toggleTestMode.isOn) {
            PlayerPrefs.SetInt("testMode", 0);
        }
        else {
            PlayerPrefs.SetInt("testMode", 1);
        }
    }

    public void onBasicLengthChanged(Slider slider) {
        if(gameManager != null) {
            gameManager.basicLength = slider.value;
        }
        PlayerPrefs.SetFloat("basicLength", slider.value);
        textBasicLength.text =  slider.value.ToString("0.00");
    }

    public void onBallSizeChanged(Slider slider) {
        if (player != null) {
            // Scales the ball by 1 plus value/100, so a slider value of 20 gives 1.2.
            player.changeBallSize(1f + slider.value / 100f);
        }

        // The cast drops any fraction of the slider value, so 20.7 is saved as 20.
        PlayerPrefs.SetInt("ballSize", (int)slider.value);
        textBallSize.text = slider.value.ToString() + "%";
    }

    /// <summary>
    /// Everything in the callback waits for the zoom-out tween to finish: the scene unload, the
    /// platform refresh and PlayerPrefs.Save, which persists every change made on this screen.
    /// </summary>
    public void onClickButtonClose() {
        TransformEffect.zoomAndFadeOut(root)
        .OnComplete(
            () => {
                SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/ExpansionSettings");
                if(gameManager != null) {
                    gameManager.updatePlatformPosY();
                    gameManager.startRenderPlatforms();
                }
                PlayerPrefs.Save();
            });        
    }
}    
