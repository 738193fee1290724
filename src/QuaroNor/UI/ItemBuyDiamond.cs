/*
 * Shows one diamond pack in the store. setData writes the amount and price text and turns on one
 * of three icons, and a buy click hands the pack's product id to IAPManager.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

namespace QuaroNor.UI
{
    public class ItemBuyDiamond : MonoBehaviour
    {
        public Text textValue;
        public Text textPrice;
        public GameObject iconGroups;
        internal ItemDiamondData data;

        public void setData(ItemDiamondData data)
        {
            this.data = data;
            textValue.text = "X" + data.diamond;
            textPrice.text = data.priceString;

            // Index 0 shows the first icon, 1 the second, and any other value, including
            // negatives, the third. iconGroups must have at least three children.
            if (data.index == 0)
            {
                iconGroups.transform.GetChild(0).gameObject.SetActive(true);
                iconGroups.transform.GetChild(1).gameObject.SetActive(false);
                iconGroups.transform.GetChild(2).gameObject.SetActive(false);
            }
            else if (data.index == 1)
            {
                iconGroups.transform.GetChild(0).gameObject.SetActive(false);
                iconGroups.transform.GetChild(1).gameObject.SetActive(true);
                iconGroups.transform.GetChild(2).gameObject.SetActive(false);
            }
            else
            {
                iconGroups.transform.GetChild(0).gameObject.SetActive(false);
                iconGroups.transform.GetChild(1).gameObject.SetActive(false);
                iconGroups.transform.GetChild(2).gameObject.SetActive(true);
            }
        }

        public void onClickButtonBuy()
        {
            SoundManager.playSoundOnClick();
            // No diamonds are added here; this only starts the purchase for the stored product id.
            IAPManager.getInstance().OnPurchaseClicked(data.productId);
        }
    }
}
