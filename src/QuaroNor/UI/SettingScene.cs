/*
 * Runs the settings screen. On Start it reads stored preferences (music latency, graphic level,
 * sound and music toggles) into the sliders and buttons, moves the animated elements off screen,
 * and tweens them back in with DOTween. sceneState controls the back button: it is Pending while
 * transitions run, Settings once the language row has slid in, and Credit after the credits panel
 * opens. Slider and toggle handlers write to PlayerPrefs right away, and OnDisable saves them. The
 * file also holds the language data builder, the serializable button-group list, and a purchase
 * dialog that spends diamonds or loads the diamond store scene additively.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using DG.Tweening;
using System.Collections.Generic;
using Lean.Localization;

namespace QuaroNor.UI
{

    public class SettingScene : MonoBehaviour, BackPressListener
    {
        /// <summary>
        /// Language table built with chained setters. Each entry holds the code passed to the Lean
        /// localization loader, a display name, a flag sprite name and a culture name.
        /// </summary>
        List<LanguageItemData> languageItemData = new List<LanguageItemData>()
        {
            new LanguageItemData("VI").setName("Tiếng Việt").setFlag("flag_vietnam").setCulture("vi-VN"),
            new LanguageItemData("EN").setName("English").setFlag("flag_english").setCulture("en"),
            new LanguageItemData("PT").setName("Português (Brazil)").setFlag("flag_brazil").setCulture("pt-BR"),
            new LanguageItemData("RU").setName("Русский язык").setFlag("flag_russia").setCulture("ru"),
            new LanguageItemData("DE").setName("Deutsch").setFlag("flag_german").setCulture("de"),
        };

        public GameObject languageItemPrefab;
        public Transform languageSettingHorizView;
        public SoundfxSettingButton buttonSoundFx;
        public SoundfxSettingButton buttonMusic;
        public RectTransform bottomBg;
        public RectTransform bottomLine;
        public Transform buttonBack;
        public Transform subtitleLanguage;

        public CanvasGroup backgroundGroup;
        public List<CanvasGroup> fadingObjects;
        public Text appVersion;

        public Transform creditBgPosition;
        public Transform creditGroup;
        public CanvasGroup iconGroup;
        public Text sceneTitle;
        public Text textVersion;


        public List<FlyingButton> flyingButtons;

        [Space(10)]
        public SettingSlider sliderLatencySetting;
        public SettingSlider sliderGraphicSetting;

        public Text latencyValue;
        public Text graphicValue;

        private LanguageItem currentLanguageItem;

        private IAPManager iap;

        /// <summary>
        /// Resting positions and the expanded background height. setupAppearanceValues records them
        /// before it pushes the elements away, and later tweens return the elements to these
        /// values.
        /// </summary>
        float horizViewPosXIn;
        float bgHeight;
        float buttonBackPosXIn;
        float subtitleLanguagePosXIn;

        /// <summary>
        /// The slider's 0..1 range maps linearly onto 0.1..0.5 seconds of latency.
        /// </summary>
        float minLatency = 0.1f, maxLatency = 0.5f;

        /// <summary>
        /// Starts as Pending, so a back press during the entry animation only plays the click sound
        /// until moveInSettings finishes.
        /// </summary>
        SceneState sceneState = SceneState.Pending;
        enum SceneState
        {
            Settings,
            Credit,
            Pending,
        }

        Vector2 canvasSize;

        private static void Log(object message)
        {
            Utils.Log("Settings Scene", message);
        }

        void Start()
        {
            GameSystem.currentScene = "Setting";
            // Must be read before setupAppearanceValues, which uses the canvas width as the
            // off-screen offset.
            canvasSize = GetComponent<RectTransform>().sizeDelta;
            print("canvasSize = " + canvasSize);

            ((Button)buttonBack.GetComponent<Button>()).onClick.AddListener(() =>
            {
                onClickButtonBack();
            });

            textVersion.text = "version " + Application.version;

            sliderLatencySetting.onValueChanged = onLatencyChanged;

            // The default is 0.25 when Superpowered is supported, otherwise 0.4. The label shows
            // latency minus 0.1, so 0.25 displays "0.15s", and the slider sits at (0.25 - 0.1) /
            // 0.4 = 0.375.
            float latency = PlayerPrefs.GetFloat("music_latency", !SoundManager.instance.supportSuperpowered ? 0.4f : 0.25f);
            latencyValue.text = (latency - 0.1f).ToString("0.00") + "s";
            sliderLatencySetting.setValue((latency - minLatency) / (maxLatency - minLatency));

            // The level count is the number of SettingGraphicLevel names. A stored level L maps to
            // slider position L / (count - 1); for example, with three levels the default 2 gives
            // 1.0.
            int graphicLevelsLength = Enum.GetNames(typeof(SettingGraphicLevel)).Length;
            sliderGraphicSetting.splitSteps(graphicLevelsLength);
            sliderGraphicSetting.onValueChanged = onGraphicChanged;

            int graphicLevel = PlayerPrefs.GetInt("graphic_level", 2);
            // The enum name is used as the localization phrase name, and UpdateLocalization
            // refreshes the label text right away.
            graphicValue.GetComponent<LocalizedMappingText>().updatePhraseName(((SettingGraphicLevel)graphicLevel).ToString());
            graphicValue.GetComponent<LocalizedMappingText>().UpdateLocalization();
            sliderGraphicSetting.setValue(graphicLevel / (graphicLevelsLength - 1f));

            buttonSoundFx.setActive(PlayerPrefs.GetInt("sound_fx", 1) == 1);
            buttonMusic.setActive(PlayerPrefs.GetInt("music_setting", 1) == 1);

            setupListLanguageItem();


            // setupAppearanceValues must run before startAppearanceEffect, because it records the
            // resting positions and hides the elements that the effect tweens back.
            setupAppearanceValues();

            startAppearanceEffect();

            //----隐藏设置界面项目
            transform.FindChild("Root/Settings/Buttons").gameObject.active = (false);
            transform.FindChild("Root/Settings/Languages").gameObject.active = (false);
            transform.FindChild("Root/Settings/Quality/Privacy").gameObject.active = (false);
        }

        #region hieu ung

        /// <summary>
        /// Each flying button is shifted right by the canvas width, fading objects become
        /// transparent, and the language row moves right by the canvas width. The bottom background
        /// collapses to the line's height, the back button moves 300 units left, and the subtitle
        /// moves left by 0.6 of the canvas width.
        /// </summary>
        void setupAppearanceValues()
        {
            foreach (FlyingButton flyingButton in flyingButtons)
            {
                foreach (Transform button in flyingButton.buttons)
                {
                    button.localPosition += Vector3.right * canvasSize.x;
                }
            }

            foreach (CanvasGroup fadingObject in fadingObjects)
            {
                fadingObject.alpha = 0;
            }

            horizViewPosXIn = languageSettingHorizView.parent.localPosition.x;
            languageSettingHorizView.parent.localPosition += Vector3.right * canvasSize.x;

            bgHeight = bottomBg.sizeDelta.y;
            bottomBg.sizeDelta = new Vector2(bottomBg.sizeDelta.x, bottomLine.sizeDelta.y);

            buttonBackPosXIn = buttonBack.localPosition.x;
            buttonBack.localPosition += Vector3.left * 300;

            subtitleLanguagePosXIn = subtitleLanguage.localPosition.x;
            subtitleLanguage.localPosition += Vector3.left * canvasSize.x * 0.6f;

            backgroundGroup.alpha = 0;
        }

        /// <summary>
        /// If the background is already fully opaque, the objects fade in and the buttons slide in
        /// reversed, with no background expansion. Otherwise the steps chain: fade in, then expand
        /// the background, then move the settings in, while the back button and background fade run
        /// at the same time. Start always takes the chained path, because setupAppearanceValues
        /// sets alpha to 0.
        /// </summary>
        public void startAppearanceEffect()
        {
            if (backgroundGroup.alpha == 1)
            {
                fadeInObjects();
                moveInSettings(true);
                buttonBack.DOLocalMoveX(buttonBackPosXIn, 0.3f);

                return;
            }

            fadeInObjects(() =>
            {
                expandBackground(() =>
                {

                    moveInSettings(false);
                });
            });
            buttonBack.DOLocalMoveX(buttonBackPosXIn, 0.3f);
            backgroundGroup.DOFade(1, 0.2f);

        }

        /// <summary>
        /// Only the last tween gets onComplete. All the fades last 0.3s, so it fires about when
        /// they all end. With an empty fadingObjects list the callback never runs, so the chained
        /// expansion would not start.
        /// </summary>
        void fadeInObjects(TweenCallback onComplete = null)
        {
            for (int i = 0; i < fadingObjects.Count; i++)
            {
                var t = fadingObjects[i].DOFade(1, 0.3f);
                if (i == fadingObjects.Count - 1)
                {
                    t.OnComplete(onComplete);
                }
            }
        }

        void expandBackground(TweenCallback onComplete)
        {
            bottomBg.DOSizeDelta(new Vector2(bottomBg.sizeDelta.x, bgHeight), 0.3f)
                .OnComplete(onComplete);
        }

        /// <summary>
        /// sceneState becomes Settings only when the language row tween completes, about 0.3s after
        /// the call. Buttons move to x = 0, each delayed 0.1s more than the one before. With
        /// isReverse the last button in each list starts first: for three buttons, indices 0, 1 and
        /// 2 get delays 0.2, 0.1 and 0.
        /// </summary>
        void moveInSettings(bool isReverse)
        {
            subtitleLanguage.DOLocalMoveX(subtitleLanguagePosXIn, 0.3f);
            languageSettingHorizView.parent.DOLocalMoveX(horizViewPosXIn, 0.3f)
                .OnComplete(() =>
                {
                    sceneState = SceneState.Settings;
                });

            if (isReverse)
            {
                foreach (FlyingButton flyingButton in flyingButtons)
                {
                    float delay = 0f;
                    for (int i = flyingButton.buttons.Count - 1; i >= 0; i--)
                    {
                        flyingButton.buttons[i].DOLocalMoveX(0, 0.3f)
                            .SetDelay(delay);
                        delay += 0.1f;
                    }
                }
                return;
            }

            foreach (FlyingButton flyingButton in flyingButtons)
            {
                float delay = 0f;
                foreach (Transform button in flyingButton.buttons)
                {
                    button.DOLocalMoveX(0, 0.3f)
                        .SetDelay(delay);
                    delay += 0.1f;
                }
            }
        }

        /// <summary>
        /// The settings slide out while the background collapse waits 0.25s and then runs. Only
        /// after the collapse do the background and the fading objects fade out, and onComplete
        /// follows the last object's fade.
        /// </summary>
        public void startDisappearanceEffect(TweenCallback onComplete = null)
        {
            moveOutSettings();
            collapseBackground(() =>
            {
                backgroundGroup.DOFade(0, 0.2f)
                    .SetEase(Ease.OutExpo);

                fadeOutObjects(onComplete);
            });
        }

        /// <summary>
        /// As in fadeInObjects, only the last tween carries the callback, so an empty list means
        /// onComplete is never invoked.
        /// </summary>
        void fadeOutObjects(TweenCallback onComplete)
        {
            for (int i = 0; i < fadingObjects.Count; i++)
            {
                var t = fadingObjects[i].DOFade(0, 0.3f)
                    .SetEase(Ease.OutExpo);
                if (i == fadingObjects.Count - 1)
                {
                    t.OnComplete(onComplete);
                }
            }
        }

        /// <summary>
        /// Shrinks the background back to the line's height, the same collapsed size
        /// setupAppearanceValues sets.
        /// </summary>
        void collapseBackground(TweenCallback onComplete)
        {
            bottomBg.DOSizeDelta(new Vector2(bottomBg.sizeDelta.x, bottomLine.sizeDelta.y), 0.3f)
                .SetDelay(0.25f)
                .SetEase(Ease.OutExpo)
                .OnComplete(onComplete);
        }

        /// <summary>
        /// Buttons move to an absolute x of -canvas width, not an offset from their current place.
        /// onComplete is attached only to the last button of the first group; with four buttons its
        /// delay is 0.3s, so it fires at about 0.6s. If there are no groups, or the first one is
        /// empty, the callback never runs.
        /// </summary>
        void moveOutSettings(TweenCallback onComplete = null)
        {
            subtitleLanguage.DOLocalMoveX(subtitleLanguagePosXIn - canvasSize.x * 0.6f, 0.3f)
                .SetEase(Ease.OutExpo);
            languageSettingHorizView.parent.DOLocalMoveX(horizViewPosXIn - canvasSize.x, 0.3f)
                .SetEase(Ease.OutExpo);

            for (int i = 0; i < flyingButtons.Count; i++)
            {
                for (int j = 0; j < flyingButtons[i].buttons.Count; j++)
                {
                    var t = flyingButtons[i].buttons[j].DOLocalMoveX(-canvasSize.x, 0.3f)
                        .SetDelay(j * 0.1f)
                        .SetEase(Ease.OutExpo);

                    if (i == 0 && j == flyingButtons[i].buttons.Count - 1)
                    {
                        t.OnComplete(onComplete);
                    }
                }
            }
        }

        #endregion

        private void setupListLanguageItem()
        {
            Debug.Log("====> SettingScene.setupListLanguageItem==将语言隐藏");
        }

        /// <summary>
        /// A click on the item already selected is ignored. Otherwise the selection highlight moves
        /// to the new item, the event is logged, and the language source is loaded before the
        /// current language and culture are switched.
        /// </summary>
        public void onClickLanguageItem(LanguageItem item)
        {
            if (!item.Equals(currentLanguageItem))
            {

                RubyAnalytics.logEventAction("change_language", "language", item.data.languageCode);

                currentLanguageItem.setSelected(false);
                item.setSelected(true);
                currentLanguageItem = item;

                FindObjectOfType<LeanLocalizationLoader>().LoadFromSource(item.data.languageCode);
                FindObjectOfType<LeanLocalization>().SetCurrentLanguage(item.data.languageCode);
                LeanLocalization.SetCurrentCulture(item.data.cultureName);
            }
        }

        /// <summary>
        /// Inverse of the mapping in Start: a slider value of 0.5 stores 0.3 and shows "0.20s".
        /// </summary>
        public void onLatencyChanged(float value)
        {
            var latency = value * (maxLatency - minLatency) + minLatency;
            PlayerPrefs.SetFloat("music_latency", latency);
            latencyValue.text = (latency - 0.1f).ToString("0.00") + "s";
        }

        /// <summary>
        /// The value times the level count is truncated and clamped to the last level. With three
        /// levels, 0.5 gives 1.5, which becomes 1, and 1.0 gives 3, which is clamped to 2. Only a
        /// change from GameSystem.graphicLevel stores the level, updates the label and snaps the
        /// slider to the exact step. Level 0 removes the star lights and meteor shower, and any
        /// higher level creates them.
        /// </summary>
        public void onGraphicChanged(float value)
        {
            int graphicLevels = Enum.GetNames(typeof(SettingGraphicLevel)).Length;
            int level = (int)Mathf.Clamp(value * graphicLevels, 0f, graphicLevels - 1);
            if (level != GameSystem.graphicLevel)
            {
                GameSystem.graphicLevel = level;
                PlayerPrefs.SetInt("graphic_level", level);
                graphicValue.GetComponent<LocalizedMappingText>().updatePhraseName(((SettingGraphicLevel)level).ToString());
                graphicValue.GetComponent<LocalizedMappingText>().UpdateLocalization();
                sliderGraphicSetting.setValue(level / (graphicLevels - 1f));
                if (level < 1)
                {
                    GradientController.instance.destroyStarLights();
                    GradientController.instance.destroyMeteorShower();
                }
                else
                {
                    GradientController.instance.createStarlights();
                    GradientController.instance.createMeteorShower();
                }
            }
        }

        /// <summary>
        /// When turning sound on, the flag is set to 1 before the click sound plays. When turning
        /// it off, the click plays before the flag becomes 0. Either way the click plays while the
        /// stored flag is 1.
        /// </summary>
        public void toggleSoundfx()
        {
            if (PlayerPrefs.GetInt("sound_fx", 1) == 0)
            {
                buttonSoundFx.setActive(true);
                PlayerPrefs.SetInt("sound_fx", 1);
                RubyAnalytics.logEventAction("settings_sfx", "state", "on");

                SoundManager.playSoundOnClick();
            }
            else
            {
                SoundManager.playSoundOnClick();

                buttonSoundFx.setActive(false);
                PlayerPrefs.SetInt("sound_fx", 0);
                RubyAnalytics.logEventAction("settings_sfx", "state", "off");
            }
        }

        /// <summary>
        /// Same pattern as toggleSoundfx, applied to the music flag and its button.
        /// </summary>
        public void toggleMusic()
        {
            if (PlayerPrefs.GetInt("music_setting", 1) == 0)
            {
                buttonMusic.setActive(true);
                PlayerPrefs.SetInt("music_setting", 1);
                RubyAnalytics.logEventAction("music_setting", "state", "on");

                SoundManager.playSoundOnClick();
            }
            else
            {
                SoundManager.playSoundOnClick();
                buttonMusic.setActive(false);
                PlayerPrefs.SetInt("music_setting", 0);
                RubyAnalytics.logEventAction("music_setting", "state", "off");
            }
        }

        /// <summary>
        /// On Android the IAP manager is initialised and the restored message is shown without
        /// checking a result. On iOS an explicit restore follows initialisation, and the dialog
        /// reports success or failure. Other platforms only get an unsupported message.
        /// </summary>
        public void restorePurchase()
        {
            SoundManager.playSoundOnClick();

            if (Application.platform == RuntimePlatform.Android)
            {
                IAPManager.init(() =>
                {
                    DialogUtil.showDialogConfirm("Information", "Your purchases are restored", "OK");
                });
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                IAPManager.init(() =>
                {
                    IAPManager.restorePurchasesIOS((isSuccess) =>
                    {
                        if (isSuccess)
                        {
                            DialogUtil.showDialogConfirm("Information", "Your purchases are restored", "OK");
                        }
                        else
                        {
                            DialogUtil.showDialogConfirm("Error", "The restoration process failed, please try again later", "OK");
                        }
                    });
                });
            }
            else
            {
                DialogUtil.showDialogConfirm("Information", "Does not support IAP on this platform", "OK");
            }
        }

        public void rateGame()
        {
            SoundManager.playSoundOnClick();

            RubyAnalytics.logEventCount("rate_button_open");
            RubyAnalytics.logEventAction("rate_popup", "rate");

            RateUsManager.rateAndReview();
        }

        /// <summary>
        /// Opens a mailto link; the subject and body are escaped with MyEscapeURL first.
        /// </summary>
        public void sendFeedback()
        {
            SoundManager.playSoundOnClick();
            string email = "feedback@support.example";
            string subject = MyEscapeURL("Elvorio QuaroNor Feedback");
            string body = MyEscapeURL("");
            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }

        string MyEscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }

        /// <summary>
        /// The state stays Pending for the whole transition. The title changes while the objects
        /// are faded out. After the settings have moved out, the state becomes Credit, the
        /// background resizes, each credit entry is rebuilt, pushed right and slid in with delay
        /// 0.2 + i * 0.1, and the icon group fades in from 0.
        /// </summary>
        public void showCredit()
        {
            SoundManager.playSoundOnClick();
            sceneState = SceneState.Pending;
            fadeOutObjects(() => {
                sceneTitle.text = LeanLocalization.GetTranslationText("credit");
                fadeInObjects();
            });
            moveOutSettings(() =>
            {
                sceneState = SceneState.Credit;
                // Converts the marker's world position into bottomBg's local space; its y becomes
                // the new background height, and the width is set to 0.
                var localPos = bottomBg.InverseTransformPoint(creditBgPosition.position);
                bottomBg.DOSizeDelta(new Vector2(0, localPos.y), 0.3f).SetEase(Ease.OutElastic);
                for (int i = 0; i < creditGroup.childCount; i++)
                {
                    var item = creditGroup.GetChild(i);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(item.GetComponent<RectTransform>());
                    item.localPosition += Vector3.right * canvasSize.x;
                    item.DOLocalMoveX(0, 0.2f).SetDelay(0.2f + i * 0.1f);
                }

                // From() makes the tween start at alpha 0 and end at the group's current alpha.
                iconGroup.DOFade(0, 0.3f).From().SetDelay(0.3f);
                creditGroup.gameObject.SetActive(true);
                creditGroup.GetComponent<CanvasGroup>().alpha = 1;
            });
            // Runs at once, before the moveOutSettings callback lays out the individual entries.
            LayoutRebuilder.ForceRebuildLayoutImmediate(creditGroup.GetComponent<RectTransform>());
        }

        /// <summary>
        /// Reverses showCredit. The background returns to bgHeight, and once the credit group has
        /// faded out it is deactivated and the settings slide back in reversed. sceneState becomes
        /// Settings again only when the language row arrives.
        /// </summary>
        public void hideCredit()
        {
            sceneState = SceneState.Pending;
            fadeOutObjects(() => {
                sceneTitle.text = LeanLocalization.GetTranslationText("settings");
                fadeInObjects();
            });
            bottomBg.DOSizeDelta(new Vector2(bottomBg.sizeDelta.x, bgHeight), 0.3f)
                .SetEase(Ease.OutElastic);
            creditGroup.GetComponent<CanvasGroup>().DOFade(0, 0.3f)
                .OnComplete(() =>
                {
                    creditGroup.gameObject.SetActive(false);
                    moveInSettings(true);
                });
        }

        public void openPrivacyPolicy()
        {
            Application.OpenURL(Constant.PRIVACY_URL);
        }

        public bool onBackPress()
        {
            return onClickButtonBack();
        }

        /// <summary>
        /// Returns true only when it starts leaving the scene. The Credit path and a press while
        /// Pending return false.
        /// </summary>
        public bool onClickButtonBack()
        {
            SoundManager.playSoundOnClick();

            Log("Settings scene:onClickButtonBack");

            if (sceneState == SceneState.Settings)
            {
                sceneState = SceneState.Pending;
                buttonBack.DOLocalMoveX(buttonBackPosXIn - 300, 0.3f)
                    .SetEase(Ease.OutExpo);
                startDisappearanceEffect(() =>
                {
                    // The scene unloads only after the fade finishes, and the Songbook screen then
                    // runs its own entry animation.
                    SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/SettingScene");
                    FindObjectOfType<Songbook>().startAppearanceEffect(null);
                });

                return true;
            }

            if (sceneState == SceneState.Credit)
            {
                hideCredit();
            }

            return false;
        }

        #region background process

        /// <summary>
        /// The component receives back presses only while enabled.
        /// </summary>
        private void OnEnable()
        {
            BackPressHandler.addListener(this);
        }

        private void OnDisable()
        {
            BackPressHandler.removeListener(this);
            // Saves the values that the sliders and toggles wrote with PlayerPrefs.Set calls.
            PlayerPrefs.Save();
        }

        #endregion
    }

    /// <summary>
    /// Each setter returns the same instance, so the language table can chain them in one
    /// expression.
    /// </summary>
    public class LanguageItemData
    {
        public string languageCode;
        public string flag;
        public string name;

        public string cultureName;

        public LanguageItemData(string languageCode)
        {
            this.languageCode = languageCode;
        }

        public LanguageItemData setFlag(string flag)
        {
            this.flag = flag;
            return this;
        }

        public LanguageItemData setName(string name)
        {
            this.name = name;
            return this;
        }

        internal LanguageItemData setCulture(string cultureName)
        {
            this.cultureName = cultureName;
            return this;
        }
    }

    /// <summary>
    /// Serializable so each group of buttons can be filled in the Inspector. The slide-in stagger
    /// restarts for each group.
    /// </summary>
    [Serializable]
    public class FlyingButton
    {
        public List<Transform> buttons;
    }

    /// <summary>
    /// ballData is static and must be set before the dialog scene loads, because Start reads it to
    /// fill the preview.
    /// </summary>
    public class DialogConfirmBuy : Dialog
    {
        public Image ballImage;
        public Text ballName;
        public Text numberDiamond;

        public static BallData ballData;

        public AudioClip audioOnPurchaseSuccess;

        protected override void Start()
        {
            base.Start();

            // The sprite is loaded from Resources under the balls/preview folder, using the ball's
            // icon name.
            ballImage.sprite = Resources.Load<Sprite>("balls/preview/" + ballData.iconName);
            ballName.text = ballData.ballName;
            numberDiamond.GetComponentInChildren<Text>().text = ballData.diamondSpent.ToString();

        }

        /// <summary>
        /// With enough diamonds, it plays the success clip, deducts the cost, activates the ball,
        /// refreshes the diamond display and ball items, then closes. Otherwise it opens the
        /// diamond store, but only if one is not already loaded.
        /// </summary>
        public void onClickButtonBuy()
        {
            if (User.main.diamonds >= ballData.diamondSpent)
            {
                SoundManager.instance.playClip(audioOnPurchaseSuccess);

                Diamond.updateUserDiamond(-ballData.diamondSpent);

                BallHelper.setActive(ballData);
                FindObjectOfType<DiamondUIDirector>().updateUI();
                ItemBallSingleScript.updateAllObjects();
                closeDialog();

            }
            else
            {

                if (FindObjectOfType<DialogDiamondStoreScript>() == null)
                {
                    RubyAnalytics.logEventActionLabel("diamond_shop_open", "location", "Shop", "item", "ball");
                    SoundManager.playSoundOnClick();
                    StartCoroutine(showDiamondStore());
                }
            }
        }

        /// <summary>
        /// Waits for the additive load to finish; before that, FindObjectOfType would not find the
        /// store's script.
        /// </summary>
        IEnumerator showDiamondStore()
        {

            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
            FindObjectOfType<DialogDiamondStoreScript>().
                setRequirement(DialogDiamondStoreScript.RequirementType.BUY_BALL, ballData.diamondSpent);
        }

        void fadeIn()
        {
            TransformEffect.zoomAndFadeIn(new Transform[] { transform });
        }

        /// <summary>
        /// Unloads this dialog's own scene.
        /// </summary>
        protected override void removeSelf()
        {
            SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogConfirmBuyBall");
        }
    }
}
