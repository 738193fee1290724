/*
 * Drives the shop screen. It fills two grids with ball and egg items from prefabs, and the egg
 * grid is filled only when the remote config's new-pricing flag is off. Every item's inner child
 * starts one screen height below its slot, and each group of children slides up to y 0 together,
 * with each group starting a little later than the one before. Start must fill the grids before
 * setupAppearanceValues runs, because that method records the list content's resting y, which the
 * scroll handler compares against. On leaving, the top bar, gradient and item group fade out.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using QuaroNor;

namespace QuaroNor.UI
{
    public class ShopScript : ShopGeneral
    {
        /// <summary>
        /// Parent for instantiated ball items; each gets the prefab's local scale reset to one.
        /// </summary>
        public Transform gridViewItemBalls;
        public Transform gridViewItemEggs;
        public GameObject itemRemoveAds;
        public GameObject prefabItemBall;
        public CanvasGroup topBar;
        public Transform buttonBack;
        public Transform listview;
        public Image topGradient;
        public Transform verticleGroup;
        public GameObject itemCategoryEgg;
        public Transform itemCategoryBall;

        /// <summary>
        /// Back-button x values and list y captured once in setupAppearanceValues and reused by
        /// every enter/exit tween.
        /// </summary>
        private float buttonBackPosXIn;
        private float buttonBackPosXOut;
        private float listviewPosYIn;

        /// <summary>
        /// Resting y of the list's first child, used as the zero point of the scroll-to-gradient
        /// ratio.
        /// </summary>
        private float originVerticleGroupPosY;
        /// <summary>
        /// Last gradient alpha set by scrolling; fadeInTopGradient restores it, so it stays 0 until
        /// the list has been scrolled.
        /// </summary>
        private float topGradientAlpha;

        public AudioClip ballSelectingAudio;
        public AudioClip jumpingAudioOnTryBall;
        public AudioClip audioOnPurchaseSuccess;

        /// <summary>
        /// Rows of transforms that slide in together; row i starts after i * 0.1 s. Row 0 is the
        /// remove-ads item, then the ball header, ball pairs, and optionally the egg header and egg
        /// pairs.
        /// </summary>
        private List<List<Transform>> translateObjects = new List<List<Transform>>();
        
        // Use this for initialization
        void Start()
        {
            GameSystem.currentScene = "Shop";
            itemRemoveAds.SetActive(false);
            translateObjects.Add(new List<Transform>(){ itemRemoveAds.transform.GetChild (0)});
            // Pushed down by one screen height so the slide-in tween can bring it back to y 0.
            itemRemoveAds.transform.GetChild (0).localPosition += Vector3.down * Device.matchedHeightHeight;
            addItemBalls();
            if (!RemoteConfig.getInstance().getConfigNewPricing()) {
                addItemEggs();
            }
            // Runs after the grids are filled so the captured list positions include the added
            // items.
            setupAppearanceValues();
            startAppearanceEffect();
        }

        protected override void setupAppearanceValues()
        {
            buttonBackPosXIn = buttonBack.localPosition.x;
            // Off-screen target to the left, e.g. an expanded width of 1080 gives x = -810.
            buttonBackPosXOut = -0.75f * Device.expandedWidth;
            listviewPosYIn = listview.localPosition.y;

            topBar.alpha = 0f;
            // The back button starts off-screen and the top bar starts invisible;
            // startAppearanceEffect brings both in.
            buttonBack.localPosition = new Vector3(buttonBackPosXOut, buttonBack.localPosition.y, buttonBack.localPosition.z);

            originVerticleGroupPosY = listview.GetChild(0).localPosition.y;
        }

        public override void startAppearanceEffect(TweenCallback onComplete = null)
        {
            // Resets any alpha left at 0 by an earlier disappearance fade.
            verticleGroup.GetComponent<CanvasGroup>().alpha = 1;

            fadeInTopBar();
            moveInListview(onComplete);
        }

        private void fadeInTopGradient()
        {
            // Restores the alpha last produced by scrolling rather than a fixed value.
            topGradient.DOFade(topGradientAlpha, 0.3f);
        }

        private void fadeInTopBar(TweenCallback onComplete = null)
        {
            // Chained so the back button slides in only after the 0.3 s bar fade, 0.6 s in all;
            // onComplete fires at the end of the slide.
            topBar.DOFade(1f, 0.3f).OnComplete(() =>
                {
                    buttonBack.DOLocalMoveX(buttonBackPosXIn, 0.3f).OnComplete(onComplete);
                });
        }

        private void moveInListview(TweenCallback onComplete)
        {
            // Each inner list is one row, so its two items rise in step while rows cascade
            // downward.
            for (var i = 0; i < translateObjects.Count; i++)
            {
                for (var j = 0; j < translateObjects[i].Count; j++)
                {
                    var trans = translateObjects[i][j];
                    var tweener = trans.DOLocalMoveY(0, 0.35f).SetDelay(i * 0.1f);
                    // The callback rides on the first item of the last row, which has the longest
                    // delay, so it runs once the last row has finished its slide; with no rows it
                    // never runs.
                    if (i == translateObjects.Count - 1 && j == 0)
                    {
                        tweener.OnComplete(onComplete);
                    }
                }
            }
        }

        public override void startDisappearanceEffect(TweenCallback onComplete)
        {
            // The back button leaves at once, but the bar fade waits 0.2 s and lasts 0.3 s, so
            // onComplete (tied to the 0.2 s group fade) runs before the bar is gone.
            fadeOutTopBar(null);
            fadeOutTopGradient();
            verticleGroup.GetComponent<CanvasGroup>().DOFade(0f, 0.2f).SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
        }
       
        public void startDisappearanceEffectOnTryBall(TweenCallback onComplete)
        {
            fadeOutTopBar(null);
            fadeOutTopGradient();
            verticleGroup.GetComponent<CanvasGroup>().DOFade(0f, 0.2f).SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    // Deactivated so the hidden items stop rendering; appearFromInGame reactivates
                    // them.
                    verticleGroup.gameObject.SetActive(false);
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
        }
        
        private void fadeOutTopBar(TweenCallback onComplete)
        {
            buttonBack.DOLocalMoveX(buttonBackPosXOut, 0.3f);
            // The delay lets the back button start sliding out before the bar starts to fade.
            topBar.DOFade(0f, 0.3f).SetDelay(0.2f).OnComplete(onComplete);
        }
        
        private void moveOutListview(TweenCallback onComplete)
        {
            listview.DOLocalMoveY(listviewPosYIn - Device.matchedHeightHeight, 0.35f).OnComplete(onComplete);
        }

        private void fadeOutTopGradient()
        {
            // Fades to transparent white but leaves topGradientAlpha alone, so fadeInTopGradient
            // can bring back the scrolled value.
            topGradient.DOColor(Color.white.setAlpha(0f), 0.3f);
        }

        public void onScrollListener(Vector2 position)
        {
            // Maps 0 to 250 units of scroll to 0 to 1 alpha; e.g. 125 units past the resting y
            // gives 0.5, and anything above the rest or beyond 250 is clamped.
            var ratio = Mathf.Clamp01((listview.GetChild(0).localPosition.y - originVerticleGroupPosY) / 250f);
            topGradientAlpha = ratio;
            topGradient.color = Color.white.setAlpha(ratio);
        }

        private void addItemBalls()
        {
            // The category header slides in as its own row ahead of the balls.
            var itemTransform = itemCategoryBall.transform.GetChild(0);
            translateObjects.Add(new List<Transform>(){ itemTransform });
            itemTransform.localPosition += Vector3.down * Device.matchedHeightHeight;
            var ballIndex = 0;
            
            var ballList = BallHelper.ballList;
            // The new-pricing config swaps in a different ball catalogue.
            if (RemoteConfig.getInstance().getConfigNewPricing()) {
                ballList = BallHelper.ballListNewPrice;
            }
            
            foreach (var ball in ballList)
            {

                var itemBallGameObj = GameObject.Instantiate(prefabItemBall, gridViewItemBalls);
                itemBallGameObj.transform.localScale = Vector3.one;
                
                var itemChild = itemBallGameObj.transform.GetChild(0);
                var localPosition = itemChild.localPosition;
                // Set outright to one screen height below, unlike the header, whose position is
                // offset relative to where it was.
                localPosition.y = -Device.matchedHeightHeight;
                itemChild.localPosition = localPosition;
                itemBallGameObj.GetComponent<ItemBallSingleScript>().setData(ball);
                
                ballIndex++;
                // Pairs items two per row: odd counts open a new row and even counts join the last
                // one, so 5 balls give rows [1,2], [3,4], [5].
                if (ballIndex % 2 == 0)
                {
                    translateObjects[translateObjects.Count - 1].Add(itemBallGameObj.transform.GetChild(0));
                }
                else
                {
                    translateObjects.Add(new List<Transform>(){ itemBallGameObj.transform.GetChild(0) });
                }
            }
        }

        private void addItemEggs()
        {
            // Activated here because Start calls this only when new pricing is off; otherwise the
            // egg section stays as it is in the scene.
            itemCategoryEgg.SetActive(true);
            var itemTransform = itemCategoryEgg.transform.GetChild(0);
            translateObjects.Add(new List<Transform>(){ itemTransform });
            itemTransform.localPosition += Vector3.down * Device.matchedHeightHeight;
            
            var ballIndex = 0;
            for (int i = 0; i < BallHelper.eggList.Count; i++)
            {
                var ball = BallHelper.eggList[i];
                var itemBallGameObj = GameObject.Instantiate(prefabItemBall, gridViewItemEggs);
                itemBallGameObj.transform.localScale = Vector3.one;
                
                var itemChild = itemBallGameObj.transform.GetChild(0);
                var localPosition = itemChild.localPosition;
                localPosition.y = -Device.matchedHeightHeight;
                itemChild.localPosition = localPosition;
                itemBallGameObj.GetComponent<ItemBallSingleScript>().setData(ball);
                ballIndex++;
                // The same two-per-row pairing as balls; the count restarts, so the first egg
                // always opens a new row after the egg header.
                if (ballIndex % 2 == 0)
                {
                    translateObjects[translateObjects.Count - 1].Add(itemBallGameObj.transform.GetChild(0));
                }
                else
                {
                    translateObjects.Add(new List<Transform>() { itemBallGameObj.transform.GetChild(0) });
                }
            }
        }
        
        public void removeItemNoAds()
        {
            // Destroys the whole remove-ads item, not just its animated child.
            Destroy(itemRemoveAds);
        }
        
        public void appearFromInGame(TweenCallback onComplete)
        {
            
            this.fadeInTopBar();
            this.fadeInTopGradient();
            // Undoes the deactivation and zero alpha left by startDisappearanceEffectOnTryBall.
            verticleGroup.gameObject.SetActive(true);
            verticleGroup.GetComponent<CanvasGroup>().alpha = 1;
            // Moves the list container itself back to the y captured in setupAppearanceValues,
            // unlike the per-item slide used on first entry.
            listview.DOLocalMoveY(listviewPosYIn, 0.35f).OnComplete(onComplete);
        }

        public void onClickBuyMoreDiamond()
        {
            // Opens the diamond store only if no store dialog is already present, so repeated taps
            // don't stack copies.
            if (FindObjectOfType<DialogDiamondStoreScript>() == null)
            {
                SoundManager.playSoundOnClick();
                RubyAnalytics.logEventActionLabel("diamond_shop_open", "location", "Shop", "item", "diamond");
                // Loaded additively so the shop stays underneath.
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
            }
        }

        internal void ShowDialogConfirmBuy()
        {
            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogConfirmBuyBall", LoadSceneMode.Additive);
        }
        
        public override void goback (){
            SoundManager.playSoundOnClick();
            // The shop scene is unloaded only after its exit fade, and then the song list plays
            // its own entrance.
            startDisappearanceEffect(() =>
            {
                SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/Shop");
                FindObjectOfType<Songbook>().startAppearanceEffect();
            });
        }
    }
}
