/*
 * Drives one ball entry in a shop list. setData stores a BallData, and updateUI shows the buttons
 * for its owned, free or priced state, marks the current ball and adds or removes a glow child.
 * Buying spends diamonds or opens the diamond store scene, a free ball unlocks after a rewarded
 * video, and a trial sets static GameManager fields and loads a theme scene additively. Every
 * state change ends in updateUI, and selecting calls updateAllObjects so all entries re-render
 * around the new current id. Sounds come from whichever of ShopScript or FreeShop exists at click
 * time.
 */
using System.Collections;
using Lean.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;
using Evvezo.Utils;

namespace QuaroNor.UI
{
    public class ItemBallSingleScript : MonoBehaviour
    {
        public Text ballName;
        public GameObject btnTry;
        public GameObject btnBuy;
        public GameObject btnSelect;
        public GameObject btnGetFree;
        public Image icon;
        /// <summary>
        /// Set by setData; updateUI and every handler read it, so setData must run before the entry
        /// is shown or clicked.
        /// </summary>
        private BallData ballData;

        public void setData(BallData data)
        {
            this.ballData = data;
            updateUI();
        }

        /// <summary>
        /// Button rules: an active ball shows only Select, an inactive ball with diamondSpent 0
        /// shows only GetFree, and any other inactive ball shows Buy and Try. For example, an
        /// inactive ball priced 150 shows Buy labelled 150 plus Try.
        /// </summary>
        private void updateUI()
        {
            ballName.text = ballData.ballName;

            if (ballData.isActive)
            {
                this.btnSelect.SetActive(true);
                this.btnGetFree.SetActive(false);
                this.btnBuy.SetActive(false);
                this.btnTry.SetActive(false);
            }
            else
            {
                this.btnSelect.SetActive(false);
                this.btnGetFree.SetActive(ballData.diamondSpent == 0);
                if (ballData.diamondSpent == 0)
                {
                    this.btnBuy.SetActive(false);
                    this.btnTry.SetActive(false);
                }
                else
                {
                    this.btnBuy.SetActive(true);
                    this.btnTry.SetActive(true);
                }
            }

            // The price label is written even while Buy is hidden, so it is already correct when a
            // later refresh shows it.
            btnBuy.GetComponentInChildren<Text>().text = ballData.diamondSpent.ToString();
            // The sprite must sit under a Resources folder at balls/preview/ plus iconName;
            // Resources.Load gives null when no such asset exists.
            icon.sprite = Resources.Load<Sprite>("balls/preview/" + ballData.iconName);

            // Only the entry whose id equals the stored current ball id gets the disabled current
            // label and the glow. Every other entry is reset, which is how a selection change
            // clears the previous entry.
            if (ballData.id == BallHelper.getCurrentBallId())
            {
                btnSelect.GetComponentInChildren<Text>().text = LeanLocalization.GetTranslationText("current");
                btnSelect.GetComponent<Button>().interactable = false;
                decorateLightEffect();
            }
            else
            {
                btnSelect.GetComponentInChildren<Text>().text = LeanLocalization.GetTranslationText("select");
                btnSelect.GetComponent<Button>().interactable = true;
                removeLightEffect();
            }
        }

        /// <summary>
        /// Adds the glow at most once. The prefab is renamed LightRotate so this check and
        /// removeLightEffect can find it under the first child.
        /// </summary>
        private void decorateLightEffect()
        {
            if (transform.GetChild(0).Find("LightRotate") == null)
            {
                Transform lightEmit = (Instantiate(Resources.Load("LightEmit")) as GameObject).transform;
                lightEmit.name = "LightRotate";
                lightEmit.SetParent(transform.GetChild(0));
                // Sibling index 1 draws the glow after the container's first child and before the
                // rest, since later UI siblings render on top.
                lightEmit.SetSiblingIndex(1);
                lightEmit.localScale = Vector3.one;

                RectTransform rect = lightEmit.GetComponent<RectTransform>();
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;
            }
        }

        internal void removeLightEffect()
        {
            // Destroy takes effect at the end of the frame, so a Find later in the same frame
            // still returns the old glow.
            Transform lightEmit = transform.GetChild(0).Find("LightRotate");
            if (lightEmit != null)
            {
                Destroy(lightEmit.gameObject);
            }
        }

        public void onClickButtonGetFree()
        {
            Debug.Log("====> ItemBallSingleScript.onClickButtonGetFree==" + transform.name);
            SoundManager.playSoundOnClick();
            // The reward type passed to the callback is not read. The callback body matches
            // EvlalioBallClickSuccess apart from the native call.
            UnityEngine.Object.FindObjectOfType<AdsManager>().ShowRewardedVideo("ball", delegate (TypeReward t)
            {

                AndroidJavaClass aj = new AndroidJavaClass("com.kdivs.KdTool");
                aj.CallStatic("showKds", "native", 5);

                // The success sound comes from ShopScript when present, else from FreeShop. With
                // neither present, no sound plays but the unlock still happens.
                ShopScript shopScript = FindObjectOfType<ShopScript>();
                FreeShop freeShop = FindObjectOfType<FreeShop>();
                if (shopScript != null)
                {
                    SoundManager.instance.playClip(shopScript.audioOnPurchaseSuccess);
                }
                else if (freeShop != null)
                {
                    SoundManager.instance.playClip(freeShop.audioOnPurchaseSuccess);
                }
                BallHelper.setActive(ballData);
                this.updateUI();
                StartCoroutine(showDialogBallRewarded());
            });
        }

        IEnumerator showDialogBallRewarded()
        {
            // The wait for the additive load is needed because DialogBallRewarded only exists once
            // the scene has loaded.
            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogBallRewarded", LoadSceneMode.Additive);
            FindObjectOfType<DialogBallRewarded>().setData(ballData);
        }

        public void onClickButtonBuy()
        {
            if (User.main.diamonds < ballData.diamondSpent)
            {
                // The store is not opened while a store dialog already exists, so repeated taps
                // don't stack store scenes.
                if (FindObjectOfType<DialogDiamondStoreScript>() == null)
                {
                    RubyAnalytics.logEventActionLabel("diamond_shop_open", "location", "shop", "item", "ball");
                    SoundManager.playSoundOnClick();
                    StartCoroutine(showDiamondStore());
                }
            }
            else
            {
                SoundManager.instance.playClip(FindObjectOfType<ShopScript>().audioOnPurchaseSuccess);
                // Diamonds are deducted by passing a negative amount. With 300 diamonds and a 120
                // price, this passes -120, and the check above ensures the balance covers it.
                Diamond.updateUserDiamond(-ballData.diamondSpent);
                BallHelper.setActive(ballData);
                FindObjectOfType<DiamondUIDirector>().updateUI();
                this.updateUI();

                RubyAnalytics.logEventAction("ball_purchase", "ball_name", ballData.ballName);

                // A lifetime purchase count is kept in PlayerPrefs. Once it passes 10, the largest
                // achievement target, no progress is reported.
                int num_ball_purchased = PlayerPrefs.GetInt("num_ball_purchased", 0) + 1;
                PlayerPrefs.SetInt("num_ball_purchased", num_ball_purchased);
                if (num_ball_purchased > 10)
                    return;
                Dictionary<string, int> achievements = new Dictionary<string, int>();
                // Each achievement gets the running total only while its local level is below its
                // target. For example, on the third purchase with unlock_2 already at 2, only
                // unlock_ball_5 and unlock_ball_10 receive 3.
                if (CloudOnce.Achievements.unlock_2_balls_in_total.getLocalLevel() < 2)
                {
                    achievements.Add("unlock_ball_2", num_ball_purchased);
                }
                if (CloudOnce.Achievements.unlock_5_balls_in_total.getLocalLevel() < 5)
                {
                    achievements.Add("unlock_ball_5", num_ball_purchased);
                }
                if (CloudOnce.Achievements.unlock_10_balls_in_total.getLocalLevel() < 10)
                {
                    achievements.Add("unlock_ball_10", num_ball_purchased);
                }
                AchievementHelper.increaseAchievementProgress(achievements);
            }
        }

        IEnumerator showDiamondStore()
        {
            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
            FindObjectOfType<DialogDiamondStoreScript>().setRequirement(DialogDiamondStoreScript.RequirementType.BUY_BALL, ballData.diamondSpent);
        }

        public void onClickButtonSelect()
        {
            ShopScript shopScript = FindObjectOfType<ShopScript>();
            FreeShop freeShop = FindObjectOfType<FreeShop>();
            if (shopScript != null)
            {
                SoundManager.instance.playClip(shopScript.ballSelectingAudio);
            }
            else if (freeShop != null)
            {
                SoundManager.instance.playClip(freeShop.ballSelectingAudio);
            }
            btnSelect.GetComponentInChildren<Text>().text = LeanLocalization.GetTranslationText("current");
            // The new id must be stored first, because updateAllObjects compares every entry
            // against it. That moves the current label and glow here and re-enables Select on the
            // previously current ball.
            BallHelper.setCurrentBallId(ballData.id);
            updateAllObjects();

            RubyAnalytics.logEventAction("ball_select", "ball_name", ballData.ballName);
        }

        public void onClickButtonTry()
        {
            Debug.Log("====> ItemBallSingleScript.onClickButtonTry==" + transform.name);
            AndroidJavaClass kdTool = new AndroidJavaClass("com.kdivs.KdTool");
            // A native result of 0 shows a toast and skips the trial; any other value runs the
            // trial.
            if (kdTool.CallStatic<int>("getBlack") == 0)
            {
                AndroidJavaClass playerActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayerActivity");
                playerActivity.CallStatic("EvlalioToast", "暂无视频广告");
            }
            else
            {
                AndroidJavaClass aj = new AndroidJavaClass("com.kdivs.KdTool");
                aj.CallStatic("showKds", "native", 7);


                if (FindObjectOfType<GameManager>() == null)     // playing game -> not show dialog try ball
                {
                    SoundManager.playSoundOnClick();
                    // These static fields outlive the scene change and tell the game scene to run
                    // a trial with this ball. DialogConfirmBuy.ballData keeps the same ball for
                    // that dialog.
                    GameManager.testBall = true;
                    GameManager.testBallID = ballData.id;
                    DialogConfirmBuy.ballData = ballData;

                    if (FindObjectOfType<ShopScript>() != null)              //is in shop
                    {
                        // The theme scene is loaded inside the callback handed to the
                        // disappearance effect. Theme1 picks TwistTheme1, and any other theme
                        // picks TwistTheme2.
                        FindObjectOfType<ShopScript>().startDisappearanceEffectOnTryBall(() =>
                        {
                            SceneManager.LoadSceneAsync(GameSystem.currentTheme == Themes.Theme1 ? "TwistTheBall-PlatformJumper/Scene/TwistTheme1" : "TwistTheBall-PlatformJumper/Scene/TwistTheme2", LoadSceneMode.Additive);
                        });
                    }
                    else if (FindObjectOfType<FreeShop>() != null)               // is in free shop
                    {
                        FindObjectOfType<FreeShop>().startDisappearanceEffect(() =>
                        {
                            SceneManager.LoadSceneAsync(GameSystem.currentTheme == Themes.Theme1 ? "TwistTheBall-PlatformJumper/Scene/TwistTheme1" : "TwistTheBall-PlatformJumper/Scene/TwistTheme2", LoadSceneMode.Additive);
                            FindObjectOfType<FreeShop>().setDisappeared();
                        });
                    }

                    // The jump sound comes from ShopScript; the free shop has none, so the try
                    // game jumps silently there.
                    ShopScript shop = FindObjectOfType<ShopScript>();
                    AudioClip jumpingAudio = shop != null ? shop.jumpingAudioOnTryBall : null;
                    // The one-second delay gives the additive theme scene time to create its
                    // Player before onJump is replaced. The clip was read earlier, while the shop
                    // still existed.
                    DOVirtual.DelayedCall(1, delegate ()
                    {
                        FindObjectOfType<Player>().onJump = delegate (int direction)
                        {
                            SoundManager.instance.playClip(jumpingAudio);
                        };
                    });
                }
            }
        }

        public static void updateAllObjects()
        {
            // FindObjectsOfType returns only active objects, so entries on inactive panels keep
            // their old state until refreshed again.
            foreach (ItemBallSingleScript item in FindObjectsOfType<ItemBallSingleScript>())
            {
                item.updateUI();
            }
        }


        /// <summary>
        /// Repeats the rewarded unlock path: success sound, activation, refresh and the reward
        /// dialog. The string argument is not read.
        /// </summary>
        public void EvlalioBallClickSuccess(string re)
        {
            ShopScript shopScript = FindObjectOfType<ShopScript>();
            FreeShop freeShop = FindObjectOfType<FreeShop>();
            if (shopScript != null)
            {
                SoundManager.instance.playClip(shopScript.audioOnPurchaseSuccess);
            }
            else if (freeShop != null)
            {
                SoundManager.instance.playClip(freeShop.audioOnPurchaseSuccess);
            }
            BallHelper.setActive(ballData);
            this.updateUI();
            StartCoroutine(showDialogBallRewarded());
        }


        /// <summary>
        /// Runs the trial flow of onClickButtonTry without the native check, and only when no
        /// GameManager exists.
        /// </summary>
        public void EvlalioTrySuccess(string re)
        {
            if (FindObjectOfType<GameManager>() == null)     // playing game -> not show dialog try ball
            {
                SoundManager.playSoundOnClick();
                GameManager.testBall = true;
                GameManager.testBallID = ballData.id;
                DialogConfirmBuy.ballData = ballData;

                if (FindObjectOfType<ShopScript>() != null)              //is in shop
                {
                    FindObjectOfType<ShopScript>().startDisappearanceEffectOnTryBall(() =>
                    {
                        SceneManager.LoadSceneAsync(GameSystem.currentTheme == Themes.Theme1 ? "TwistTheBall-PlatformJumper/Scene/TwistTheme1" : "TwistTheBall-PlatformJumper/Scene/TwistTheme2", LoadSceneMode.Additive);
                    });
                }
                else if (FindObjectOfType<FreeShop>() != null)               // is in free shop
                {
                    FindObjectOfType<FreeShop>().startDisappearanceEffect(() =>
                    {
                        SceneManager.LoadSceneAsync(GameSystem.currentTheme == Themes.Theme1 ? "TwistTheBall-PlatformJumper/Scene/TwistTheme1" : "TwistTheBall-PlatformJumper/Scene/TwistTheme2", LoadSceneMode.Additive);
                        FindObjectOfType<FreeShop>().setDisappeared();
                    });
                }

                ShopScript shop = FindObjectOfType<ShopScript>();
                AudioClip jumpingAudio = shop != null ? shop.jumpingAudioOnTryBall : null;
                DOVirtual.DelayedCall(1, delegate ()
                {
                    FindObjectOfType<Player>().onJump = delegate (int direction)
                    {
                        SoundManager.instance.playClip(jumpingAudio);
                    };
                });
            }
        }
    }
}
