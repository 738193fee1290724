// Part of the stand-in for the Unity player: the shops: Shop (balls), FreeShop, DiamondStore, DialogBallRewarded and DialogConfirmBuyBall.
using QuaroNor.TwistTheBall;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The ball shop: rows in the list's first child, each animated through its own first child.</summary>
        static void Shop()
        {
            var shop = new GameObject("Shop").AddComponent<ShopScript>();
            shop.listview = Kit.Child(shop.transform, "ListView", typeof(RectTransform)).transform;
            shop.verticleGroup = Kit.Child(shop.listview, "VerticleGroup", typeof(RectTransform), typeof(CanvasGroup)).transform;
            shop.itemRemoveAds = Kit.Child(shop.verticleGroup, "ItemRemoveAds");
            Kit.Add<ItemRemoveAdsScript>(shop.itemRemoveAds.transform, "Card");
            shop.itemCategoryBall = Group(shop.verticleGroup, "CategoryBall").transform;
            shop.gridViewItemBalls = Kit.Child(shop.verticleGroup, "GridBalls", typeof(RectTransform)).transform;
            shop.itemCategoryEgg = Group(shop.verticleGroup, "CategoryEgg");
            shop.itemCategoryEgg.SetActive(false);
            shop.gridViewItemEggs = Kit.Child(shop.verticleGroup, "GridEggs", typeof(RectTransform)).transform;
            shop.prefabItemBall = Kit.Prefab(BallCard);
            Kit.Fill(shop);
        }

        /// <summary>A ball card: the card body as child 0 with the name, the icon and the four text buttons (the code
        /// hides a button, then writes its label).</summary>
        static GameObject BallCard()
        {
            GameObject card = Kit.Child(null, "ItemBall", typeof(RectTransform));
            Transform body = Kit.Child(card.transform, "Card", typeof(RectTransform)).transform;
            var item = card.AddComponent<ItemBallSingleScript>();
            item.ballName = Kit.Child(body, "BallName", typeof(Text)).GetComponent<Text>();
            item.icon = Kit.Child(body, "Icon", typeof(Image)).GetComponent<Image>();
            item.btnTry = CardButton(body, "btnTry", "Try");
            item.btnBuy = CardButton(body, "btnBuy", "");
            item.btnSelect = CardButton(body, "btnSelect", "");
            item.btnGetFree = CardButton(body, "btnGetFree", "Get free");
            return card;
        }

        static GameObject CardButton(Transform parent, string name, string label)
        {
            GameObject button = Kit.Child(parent, name, typeof(Text), typeof(Button));
            button.GetComponent<Text>().text = label;
            return button;
        }

        /// <summary>The free shop: the free balls' grid and the ad songs' rows in the moving list.</summary>
        static void FreeShop()
        {
            var shop = new GameObject("FreeShop").AddComponent<global::QuaroNor.UI.FreeShop>();
            Transform list = Kit.Child(shop.transform, "ListView", typeof(RectTransform)).transform;
            shop.verticleGroup = Kit.Child(list, "VerticleGroup", typeof(RectTransform)).transform;
            shop.gridviewBall = Kit.Child(shop.verticleGroup, "GridBalls", typeof(RectTransform)).transform;
            shop.ballItemPrefab = Kit.Prefab(BallCard);
            shop.songItemPrefab = Kit.Prefab(() => SongRow(null, "ItemSong").gameObject);
            Kit.Fill(shop);
        }

        /// <summary>The diamond store dialog: the code finds its panel "Root" and the rows under "Root/ListView" by path;
        /// the free-gems row is the object named "ItemDiamondFree" that the native bridge calls back.</summary>
        static void DiamondStore()
        {
            GameObject root = Kit.Child(null, "DiamondStore", typeof(Image));
            Transform panel = Kit.Child(root.transform, "Root", typeof(RectTransform), typeof(CanvasGroup)).transform;
            Transform list = Kit.Child(panel, "ListView", typeof(RectTransform)).transform;
            var store = root.AddComponent<DialogDiamondStoreScript>();
            store.verticleGroup = Kit.Child(list, "Verticle Group", typeof(RectTransform)).transform;
            store.loadingIndicator = Kit.Child(store.verticleGroup, "Loading Indicator");
            store.itemDiamondFree = Kit.Add<ItemGetDiamondFree>(list, "ItemDiamondFree");
            Kit.Child(Kit.Child(Kit.Child(store.itemDiamondFree.transform, "GameObject").transform, "ButtonFree", typeof(Button)).transform, "RunningText");
            store.title = Kit.Child(panel, "Title", typeof(Text)).GetComponent<Text>();
            store.requireTitle = Kit.Child(panel, "RequireTitle", typeof(Text)).AddComponent<LocalizedMappingText>();
            Kit.Inspector(store.requireTitle, "phraseName", "diamonds_needed");
            store.requireTitle.gameObject.SetActive(false);
            Kit.Fill(store);
        }

        static void DialogBallRewarded() => DialogRoot<global::DialogBallRewarded>("DialogBallRewarded");

        static void DialogConfirmBuyBall() => DialogRoot<DialogConfirmBuy>("DialogConfirmBuyBall");
    }
}
