/*
 * A dialog that sells diamond packs. On Start it saves the current scene name and sets its own,
 * and removeSelf restores that name and unloads the store scene. Product rows are built from
 * IAPManager's diamond list when onProductInited is called; each build replaces earlier rows and
 * resizes the background. When the dialog is opened for a requirement, setRequirement stores the
 * target and shows the shortfall. After each diamond purchase, updateRequirement refreshes that
 * shortfall or closes the dialog once the user has enough. closeDialog unregisters purchase
 * listeners before the close callbacks run.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace QuaroNor.UI
{
    public class DialogDiamondStoreScript : Dialog
    {
        public const int freeDiamondPerClaim = 5;
        public Transform verticleGroup;
        public GameObject loadingIndicator;
        public Text title;
        public LocalizedMappingText requireTitle;
        public ItemGetDiamondFree itemDiamondFree;
        public Image touchBlocker;

        public GameObject prefabItemDiamond;

        public AudioClip audioOnPurchaseSuccess, gemsAudio, claimAudio;

        RequirementType requirementType;

        IAPManager iAPManager;
        string lastScreen;

        /// <summary>
        /// Bounds for the background height set in initItemDiamond. dialogHeight starts from the
        /// first child's height read in Start and changes by one row height for each product above
        /// three.
        /// </summary>
        float minDialogHeight = 800;
        float maxDialogHeight = 1400;
        float dialogHeight;

        /// <summary>
        /// Rows created by initItemDiamond, kept so a later call can destroy them before
        /// rebuilding.
        /// </summary>
        List<GameObject> listItems = new List<GameObject>();
        System.Action closeCallback;

        /// <summary>
        /// Zero until setRequirement is called; updateRequirement does nothing while this is zero
        /// or less.
        /// </summary>
        private int requiredDiamond;

        private bool isInited = false;

        private static void Log(object message)
        {
            Utils.Log("DialogDiamondStore", message);
        }

        protected override void Start()
        {
            base.Start();
            // Saved so removeSelf can put the scene name back when the dialog goes away.
            lastScreen = GameSystem.currentScene;
            GameSystem.currentScene = "ShopDiamond";
            dialogHeight = transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y;

            itemDiamondFree.gameObject.SetActive(true);
            itemDiamondFree.transform.SetAsFirstSibling();
            transform.FindChild("Root/ListView/Verticle Group/Loading Indicator").gameObject.active = false;
            CreateGemsPanel();
        }

        public enum RequirementType
        {
            CONTINUE_PLAY,
            UNLOCK_SONG,
            BUY_BALL
        }
        /// <summary>
        /// Switches the header to the requirement text and shows the shortfall. For example, 50
        /// required with 20 owned shows 30. The value is not clamped, so a user who already has
        /// enough sees zero or a negative number.
        /// </summary>
        public void setRequirement(RequirementType type, int diamond)
        {
            title.gameObject.SetActive(false);
            requireTitle.gameObject.SetActive(true);
            requirementType = type;

            requiredDiamond = diamond;

            int numDiamond = requiredDiamond - User.main.diamonds;
            requireTitle.updateValues(new string[] { numDiamond.ToString() });
        }

        /// <summary>
        /// Called after a purchase. With 50 required and 60 now owned, numDiamond is -10 and the
        /// dialog closes; with 40 owned it shows 10.
        /// </summary>
        public void updateRequirement()
        {
            if (requiredDiamond > 0)
            {
                int numDiamond = requiredDiamond - User.main.diamonds;
                if (numDiamond > 0)
                {
                    requireTitle.updateValues(new string[] { numDiamond.ToString() });
                }
                else
                {
                    closeDialog(null);
                }
            }

        }

        public void setDefault()
        {
            title.gameObject.SetActive(true);
            requireTitle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Holds one callback, replacing any earlier one, which closeDialog runs after the base
        /// close completes.
        /// </summary>
        public void setListener(System.Action listener)
        {
            this.closeCallback = listener;
        }

        /// <summary>
        /// Null or empty data returns early and leaves the loading indicator shown. Otherwise it
        /// destroys the indicator and removes old rows from the end, so RemoveAt keeps the
        /// remaining indices valid. It then adds one row per product and changes the height. With 5
        /// products and a 150-unit row, dialogHeight grows by 300 before being clamped into
        /// 800..1400.
        /// </summary>
        void initItemDiamond(ListIAPDiamondData data)
        {
            if (data == null || data.products.Count == 0)
                return;

            Destroy(loadingIndicator);

            if (listItems.Count > 0)
            {
                for (int i = listItems.Count - 1; i >= 0; i--)
                {
                    Destroy(listItems[i]);
                    listItems.RemoveAt(i);
                }
            }

            foreach (ItemDiamondData itemDiamondData in data.products)
            {
                GameObject itemDiamond = Instantiate(prefabItemDiamond, verticleGroup);
                itemDiamond.GetComponent<ItemBuyDiamond>().setData(itemDiamondData);
                listItems.Add(itemDiamond);
            }
            dialogHeight += (data.products.Count - 3) * prefabItemDiamond.GetComponent<RectTransform>().sizeDelta.y;

            setBackgroundHeight(Mathf.Clamp(dialogHeight, minDialogHeight, maxDialogHeight));
        }

        public IAPManager getIAPManager()
        {
            return this.iAPManager;
        }

        /// <summary>
        /// A one-argument call binds to this overload, which forwards with no callback.
        /// </summary>
        public void onPurchaseSuccess(string productId)
        {
            onPurchaseSuccess(productId, null);
        }

        /// <summary>
        /// Rebuilds rows from IAPManager's in-memory list, which IAPManager fills in OnInitialized.
        /// </summary>
        public void onProductInited()
        {
            initItemDiamond(IAPManager.getListItemDiamondData());
        }

        /// <summary>
        /// Ids without diamondpack are ignored. It looks for the child row of the bought product,
        /// keeping index 0 if none matches, and turns on raycasts for the touch blocker. With no
        /// DiamondUIDirector present it updates the requirement at once. Otherwise, after 0.5 s, it
        /// starts a collecting effect, the Summary variant when a Summary exists, and passes it a
        /// continuation that updates the requirement and then calls callback.
        /// </summary>
        public void onPurchaseSuccess(string productId, System.Action callback = null)
        {
            if (IAPManager.isDiamondProduct(productId) == false)
            {
                return;
            }
            Log("DialogDiamondStoreScript.onPurchaseSuccess: " + productId);
            SoundManager.instance.playClip(audioOnPurchaseSuccess);
            int itemIndex = 0;
            // The index counts every child of verticleGroup, including children that have no
            // ItemBuyDiamond.
            for (int i = 0; i < this.verticleGroup.childCount; ++i)
            {

                ItemBuyDiamond item = verticleGroup.GetChild(i).GetComponent<ItemBuyDiamond>();
                if (item != null && item.data.productId.Equals(productId))
                {
                    itemIndex = i;
                    break;
                }
            }

            touchBlocker.raycastTarget = true;

            if (this.transform == null || FindObjectOfType<DiamondUIDirector>() == null)
            {
                updateRequirement();
            }
            else if (FindObjectOfType<QuaroNor.TwistTheBall.Summary>() != null)
                DOVirtual.DelayedCall(0.5f, () => runEffectCollectingDiamondFromSceneSummary(itemIndex, () =>
                {
                    updateRequirement();
                    if (callback != null)
                        callback();
                }));

            else
                DOVirtual.DelayedCall(0.5f, () => runEffectCollectingDiamond(itemIndex, () =>
                {
                    updateRequirement();
                    if (callback != null)
                        callback();
                }));
        }

        void runEffectCollectingDiamondFromSceneSummary(int index, System.Action callback = null)
        {
        }

        internal void runEffectCollectingDiamond(int index, System.Action callback = null)
        {
        }

        /// <summary>
        /// After the base close completes, it runs the stored close callback, then
        /// AchievementNotification.zoomIn, then onComplete, in that order.
        /// </summary>
        public override void closeDialog(System.Action onComplete)
        {
            PurchaseListener.unregisterAll();

            base.closeDialog(() =>
            {
                if (this.closeCallback != null)
                    this.closeCallback();
                AchievementNotification.zoomIn();
                if (onComplete != null) onComplete();
            });
        }

        protected override void removeSelf()
        {
            GameSystem.currentScene = lastScreen;
            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore");
        }

        /// <summary>
        /// Builds rows from IAPManager's current list and marks the dialog as initialised.
        /// </summary>
        void arr()
        {
            initItemDiamond(IAPManager.getListItemDiamondData());
            isInited = true;
        }


        /// <summary>
        /// Called from Start; finds the running-text child of the free button by path and hides it.
        /// </summary>
        public void CreateGemsPanel()
        {
            transform.FindChild("Root/ListView/ItemDiamondFree/GameObject/ButtonFree/RunningText").gameObject.active = false;

        }
    }
}
