/*
 * Drives the remove-ads shop item, which shows either a buy group with a price or a purchased
 * group. It switches to purchased when the ad-free product is bought or is already owned. Start
 * registers with PurchaseListener and asks IAPManager to initialise. Until the init callback
 * fires, the price comes from locally stored product data; once it fires, onProductInited checks
 * ownership and reloads prices. OnDestroy unregisters so the static listener list stops calling a
 * destroyed item.
 */
using QuaroNor.TwistTheBall;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace QuaroNor.TwistTheBall {
    public class ItemRemoveAdsScript : MonoBehaviour, PurchaseObserver
    {
        public Text textPrice;
        bool isInited = false;
        
        public GameObject purchasedGroup;
        public GameObject buyGroup;
    
        public AudioClip audioOnPurchaseSuccess;

        void Awake()
        {
            // Awake sets the not-bought look before Start runs, so the purchased state appears
            // only after ownership is confirmed.
            purchasedGroup.SetActive(false);
            buyGroup.SetActive(true);
        }

        void Start()
        {
            PurchaseListener.register(this); // listen to purchase action
            IAPManager.init(() => {
                isInited = true;
                onProductInited();
            });
            // If init ran its callback synchronously, isInited is already true and onProductInited
            // has already filled the price, so the local fallback is skipped.
            if (!isInited)
            {
                ListNonConsumableProducts data = IAPManager.getLocalNonConsumableProducts();
                IAPManager.Log("getLocalNonConsumableProducts: count=" + data.products.Count);
                setData(data);
            }
        }

        void OnDestroy()
        {
            PurchaseListener.unregister(this);
        }

        void setPurchased()
        {
            IAPManager.Log("AD_FREE activated");
            purchasedGroup.SetActive(true);
            buyGroup.SetActive(false);
        }

        void setData(ListNonConsumableProducts data)
        {
            if (data.products == null)
                return;
        
            foreach (NonComsumableProduct product in data.products)
            {
                IAPManager.Log("checking non-consumable product:" + product.productId);
                // Only the ad-free product's price is shown. The break stops at the first match,
                // and if nothing matches the text is left unchanged.
                if (IAPManager.AD_FREE_PRODUCT_ID.Equals(product.productId))
                {
                    IAPManager.Log("set data for item ad-free:" + product.localizedPrice);
                    if (textPrice != null)
                        textPrice.text = product.localizedPrice;
                    break;
                }
            }
        }

        public void onClickButtonBuy()
        {
            IAPManager.getInstance().purchaseProduct(IAPManager.AD_FREE_PRODUCT_ID);
            SoundManager.playSoundOnClick();
        }

        public void onPurchaseSuccess(string productId)
        {
            if (IAPManager.AD_FREE_PRODUCT_ID.Equals(productId))
            {
                setPurchased();
                SoundManager.instance.playClip(audioOnPurchaseSuccess);
            }
        }

        public void onPurchaseFailure(Product i, PurchaseFailureReason p)
        {
        }

        public void onProductInited()
        {
            // An owned ad-free product returns early, so the price lookup below runs only when ads
            // are still on.
            if (IAPManager.isUnlockAds())
            {
                setPurchased();
                return;
            }

            ListNonConsumableProducts data = IAPManager.getListNonConsumableProducts();
            setData(data);
        }
    }
}
