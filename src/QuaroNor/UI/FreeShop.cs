/*
 * Defines the free shop screen, the diamond-pack data types and a Unity IAP wrapper. FreeShop's
 * Start makes sure device, songs and user are set up, then fills a grid with free balls and a list
 * with ad-unlocked songs. It groups the rows and runs a staggered slide-in. IAPManager needs
 * products filled by loadProductsFromLocal or loadDefaultProducts before init registers them with
 * the builder. OnInitialized splits store products into diamond items and non-consumables, caches
 * both lists and the ad-free flag in PlayerPrefs, then notifies PurchaseListener and the queued
 * callbacks. ProcessPurchase credits diamond packs and notifies listeners.
 */
using DG.Tweening;
using System.Collections.Generic;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.UI
{
	/// <summary>
	/// One diamond pack row. diamond comes from the IAPProduct value, price and priceString from
	/// store metadata, and index is the order in which OnInitialized added the pack.
	/// </summary>
	public class ItemDiamondData
	{
		public int diamond;
		public float price;
		public string priceString;
		public string productId;
		public float multiples = 1;
		public int index;
	}

	/// <summary>
	/// Wrapper written to and read from the PlayerPrefs key diamond_products as JSON.
	/// </summary>
	public class ListIAPDiamondData
	{
		public List<ItemDiamondData> products;
	}

	public class FreeShop : ShopGeneral
	{
		public GameObject ballItemPrefab;
		public GameObject songItemPrefab;
		public Transform verticleGroup;
		public Transform gridviewBall;
		public Transform freeDiamondIcons;
		public Transform buttonBack;
		public CanvasGroup fadingGroup;
		public AudioClip ballSelectingAudio, gemsAudio, rewardAudio, audioOnPurchaseSuccess;

		/// <summary>
		/// The list and back-button values are resting positions captured in setupAppearanceValues,
		/// which the appearance tweens return to.
		/// </summary>
		float listviewPosYIn;
		float buttonBackPosXIn;
		float totalDiamondsPosXIn;

		/// <summary>
		/// Rows of transforms that slide in together. Row i is delayed by i * 0.1 s in
		/// startAppearanceEffect.
		/// </summary>
		List<List<Transform>> translateObjects = new List<List<Transform>>();

		void Start()
		{
			// A matchedWidthWidth of zero is taken to mean Device has not been initialised yet. In
			// that case songs and the user are set up too, before any items are built from them.
			if (Device.matchedWidthWidth == 0)
			{
				Device.initialize();
				SongData.buildSongList();
				User.initializeMainUser();
			}
			GameSystem.currentScene = "FreeShop";
			addItemBalls();
			addItemSongs();
			// Forces the layout now so children have final positions before addTranslateObjects
			// and setDisappeared offset them.
			LayoutRebuilder.ForceRebuildLayoutImmediate(verticleGroup.GetComponent<RectTransform>());
			addTranslateObjects();
			setupAppearanceValues();
			startAppearanceEffect(null);
		}

		/// <summary>
		/// Skips inactive children. Grid children are paired in order: an even index starts a row
		/// and an odd index joins it, so five balls give rows of 2, 2 and 1. Every other child is
		/// its own row. The transform moved is always the child's first child.
		/// </summary>
		void addTranslateObjects()
		{
			for (int i = 0; i < verticleGroup.childCount; i++)
			{
				Transform child = verticleGroup.GetChild(i);
				if (!child.gameObject.activeSelf)
					continue;

				if (child.Equals(gridviewBall))
				{
					for (int j = 0; j < gridviewBall.childCount; j++)
					{
						if (j % 2 == 0)
							translateObjects.Add(new List<Transform> { gridviewBall.GetChild(j).GetChild(0) });
						else
							translateObjects[translateObjects.Count - 1].Add(gridviewBall.GetChild(j).GetChild(0));
					}
				}
				else
				{
					translateObjects.Add(new List<Transform> { child.GetChild(0) });
				}
			}
		}

		/// <summary>
		/// Must run after addTranslateObjects, because setDisappeared moves the transforms that
		/// method collected.
		/// </summary>
		protected override void setupAppearanceValues()
		{
			listviewPosYIn = verticleGroup.parent.localPosition.y;
			buttonBackPosXIn = buttonBack.localPosition.x;
			setDisappeared();
		}

		/// <summary>
		/// Pushes every collected transform down by the screen height, puts the list parent back at
		/// its captured Y, shifts the back button 400 left and makes the fading group transparent.
		/// This sets the start state that startAppearanceEffect animates from.
		/// </summary>
		public void setDisappeared()
		{
			foreach (List<Transform> row in translateObjects)
			{
				foreach (Transform t in row)
				{
					t.localPosition += Vector3.down * Device.matchedHeightHeight;
				}
			}

			Vector3 listPos = verticleGroup.parent.localPosition;
			listPos.y = listviewPosYIn;
			verticleGroup.parent.localPosition = listPos;
			buttonBack.localPosition += Vector3.left * 400;
			fadingGroup.alpha = 0;
		}

		/// <summary>
		/// onComplete is attached only to the back-button tween, which ends at 0.3 s, before later
		/// rows finish.
		/// </summary>
		public override void startAppearanceEffect(TweenCallback onComplete = null)
		{
			buttonBack.DOLocalMoveX(buttonBackPosXIn, 0.3f).OnComplete(onComplete);
			fadingGroup.DOFade(1, 0.3f);
			for (int i = 0; i < translateObjects.Count; i++)
			{
				foreach (Transform t in translateObjects[i])
				{
					// Each transform moves to local Y 0, so rows rest at zero. Row 0 starts at
					// once and row 3 after 0.3 s.
					t.DOLocalMoveY(0, 0.35f).SetDelay(i * 0.1f);
				}
			}
		}

		/// <summary>
		/// Moves the whole list parent down by the screen height instead of single rows. onComplete
		/// fires when that 0.35 s tween ends.
		/// </summary>
		public override void startDisappearanceEffect(TweenCallback onComplete = null)
		{
			buttonBack.DOLocalMoveX(buttonBackPosXIn - 400, 0.3f).SetEase(Ease.InQuad);
			fadingGroup.DOFade(0, 0.3f);
			verticleGroup.parent.DOLocalMoveY(listviewPosYIn - Device.matchedHeightHeight, 0.35f).SetEase(Ease.InQuad).OnComplete(onComplete);
		}

		/// <summary>
		/// Adds balls that cost no diamonds, except id 0. The new-price list is used when remote
		/// config enables new pricing, and eggs are added only under old pricing.
		/// </summary>
		void addItemBalls()
		{
			List<BallData> balls = BallHelper.ballList;
			if (RemoteConfig.getInstance().getConfigNewPricing())
			{
				balls = BallHelper.ballListNewPrice;
			}
			foreach (BallData ball in balls)
			{
				if (ball.diamondSpent == 0 && ball.id != 0)
				{
					GameObject item = Instantiate(ballItemPrefab, gridviewBall);
					item.SetActive(true);
					item.GetComponent<ItemBallSingleScript>().setData(ball);
				}
			}
			if (!RemoteConfig.getInstance().getConfigNewPricing())
			{
				foreach (BallData egg in BallHelper.eggList)
				{
					if (egg.diamondSpent == 0 && egg.id != 0)
					{
						GameObject item = Instantiate(ballItemPrefab, gridviewBall);
						item.SetActive(true);
						item.GetComponent<ItemBallSingleScript>().setData(egg);
					}
				}
			}
		}

		/// <summary>
		/// Appends one item per song whose type is exactly "ads".
		/// </summary>
		void addItemSongs()
		{
			foreach (SongData song in SongData.songList)
			{
				if (song.type.Equals("ads"))
				{
					GameObject item = Instantiate(songItemPrefab, verticleGroup);
					item.SetActive(true);
					item.GetComponent<SongHolder>().setSongData(song);
				}
			}
		}

		/// <summary>
		/// Finds the item's icon group and clones the diamond counter under Diamond Holder, hiding
		/// the original. It then clones the icons, grows the clone to scale 2 at the holder's
		/// origin over 0.4 s, and flies the icons one by one, last child first, each 0.2 s after
		/// the previous, toward the counter.
		/// </summary>
		internal void runEffectCollectingDiamond(Transform item, System.Action callback = null)
		{
			print("runEffectCollectingDiamond");
			SoundManager.instance.playClip(rewardAudio);
			Transform iconGroup = item.transform.GetChild(0).Find("Icon Group");
			for (int i = 0; i < iconGroup.childCount; i++)
			{
				Transform child = iconGroup.GetChild(i);
				if (child.gameObject.activeSelf && child.childCount > 0)
				{
					iconGroup = child;
				}
			}

			GameObject originTarget = FindObjectOfType<DiamondUIDirector>().gameObject;
			Transform diamondHolder = GameObject.Find("Diamond Holder").transform;
			// Keeping the world position places the counter copy where the original appears. Its
			// text is copied and its layout rebuilt so the two look the same.
			Transform targetTransform = Instantiate(originTarget, diamondHolder, true).transform;
			targetTransform.GetComponentInChildren<Text>().text = originTarget.GetComponentInChildren<Text>().text;
			LayoutRebuilder.ForceRebuildLayoutImmediate(targetTransform.GetComponent<RectTransform>());
			originTarget.SetActive(false);

			Transform clone = Instantiate(iconGroup, diamondHolder, true).transform;
			Vector3 targetPos = targetTransform.Find("Icon").position;
			// The target is in the holder's space. The icons are children of a clone scaled 2 at
			// the holder's origin, so halving these coordinates offsets that scale.
			Vector3 localPos = diamondHolder.InverseTransformPoint(targetPos);
			float animTime = 0.4f;
			clone.DOScale(2, animTime);
			clone.DOLocalMove(Vector3.zero, animTime).OnComplete(() =>
			{
				float delay = 0;
				for (int i = clone.childCount - 1; i >= 0; i--)
				{
					int _i = i;
					Transform diamondIcon = clone.GetChild(i);
					delay += 0.2f;
					diamondIcon.DOScale(0.4f, animTime).SetEase(Ease.InExpo).SetDelay(delay);
					diamondIcon.DOLocalMoveX(localPos.x / 2, animTime).SetDelay(delay).SetEase(Ease.Linear);
					diamondIcon.DOLocalMoveY(localPos.y / 2, animTime).SetDelay(delay).OnComplete(() =>
					{
						diamondIcon.GetComponent<Image>().DOFade(0, 0.2f);
						// Child 0 has the longest delay, so restoring the counter and destroying
						// both clones waits for the last icon.
						if (_i == 0)
						{
							DiamondUIDirector.updateAllObjects();
							originTarget.SetActive(true);
							Destroy(targetTransform.gameObject);
							Destroy(clone.gameObject);
						}
						// The highest index starts first, so the gems sound and callback follow
						// the first icon to land, not the last.
						if (_i == clone.childCount - 1)
						{
							SoundManager.instance.playClip(gemsAudio);
							if (callback != null)
								callback();
						}
					});
				}
			});
		}

		/// <summary>
		/// Stops the song preview. After the slide-out ends, Songbook reappears and this scene is
		/// unloaded.
		/// </summary>
		public override void goback()
		{
			SongPreviewer.instance.stop();
			SoundManager.playSoundOnClick();
			startDisappearanceEffect(() =>
			{
				FindObjectOfType<Songbook>().startAppearanceEffect(null);
				SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/FreeShop");
			});
		}

		/// <summary>
		/// Loads the confirm-buy dialog scene additively on top of the current one.
		/// </summary>
		internal void ShowDialogConfirmBuy()
		{
			SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogConfirmBuyBall", LoadSceneMode.Additive);
		}
	}
}

/// <summary>
/// One listener instance for Unity IAP. Static fields hold the product lists that all callers
/// share.
/// </summary>
public class IAPManager : IStoreListener
{
	public delegate void OnComplete(bool isSuccess);
	public static List<IAPProduct> products;
	private IStoreController controller;
	private IExtensionProvider extensions;
	static bool isInited = false;
	private static IAPManager instance;
	// Callers waiting for the store's first answer.
	static System.Action pendingOnInitialized;
	private static ListIAPDiamondData listItemDiamondData;
	private static ListNonConsumableProducts nonConsumableProducts;
	/// <summary>
	/// Every product the store reported, filled in OnInitialized and searched by ProcessPurchase.
	/// </summary>
	static List<Product> availableProducts;
	/// <summary>
	/// Products that had a receipt at initialization; isPurchased checks only this list.
	/// </summary>
	private static List<Product> purchasedProducts;

	public static string AD_FREE_PRODUCT_ID;
	/// <summary>
	/// PlayerPrefs key where OnInitialized writes 1 or 0 for the ad-free purchase and isUnlockAds
	/// reads it.
	/// </summary>
	private static string AD_FREE_KEY = "mtadfr"; //ads removed

	public static void Log(object message)
	{
		Utils.Log("IAPManager", message);
	}

	/// <summary>
	/// Creates the instance on first call; init calls this so UnityPurchasing.Initialize gets a
	/// non-null listener.
	/// </summary>
	public static IAPManager getInstance()
	{
		if (instance == null)
		{
			instance = new IAPManager();
		}
		return instance;
	}

	/// <summary>
	/// Sets the ad-free id from Constant.APP_ID; loadDefaultProducts reads that id but does not set
	/// it. Parses iap_products from PlayerPrefs and falls back to the defaults if the string is
	/// missing or parses to nothing. A parsed list gets the ad-free product appended, as the
	/// default list does.
	/// </summary>
	public static void loadProductsFromLocal()
	{
		AD_FREE_PRODUCT_ID = Constant.APP_ID + ".adfree";
		string serializedProducts = PlayerPrefs.GetString("iap_products");
		if (!string.IsNullOrEmpty(serializedProducts))
		{
			List<IAPProduct> listProducts = IAPProduct.parse(serializedProducts);
			Log("loadProductsFromLocal count = " + listProducts.Count);
			if (listProducts.Count == 0)
			{
				loadDefaultProducts();
			}
			else
			{
				products = listProducts;

				products.Add(new IAPProduct(AD_FREE_PRODUCT_ID, 0, ProductType.NonConsumable));
			}
		}
		else // dan hien tai ko lay duoc du lieu tu remote
		{
			// lay ds sp tu ban default
			loadDefaultProducts();
		}
	}

	/// <summary>
	/// The second argument is the diamond value. OnInitialized copies it into
	/// ItemDiamondData.diamond and ProcessPurchase credits it, whatever number the id ends with.
	/// </summary>
	public static void loadDefaultProducts()
	{
		products = new List<IAPProduct>();
		products.Add(new IAPProduct(Constant.APP_ID + ".diamondpack.100", 100, ProductType.Consumable));
		products.Add(new IAPProduct(Constant.APP_ID + ".diamondpack.500", 400, ProductType.Consumable));
		products.Add(new IAPProduct(Constant.APP_ID + ".diamondpack.1000", 1500, ProductType.Consumable));
		products.Add(new IAPProduct(AD_FREE_PRODUCT_ID, 0, ProductType.NonConsumable));

		Log("loadDefaultProducts:" + products.Count);
	}

	/// <summary>
	/// When the store is already up, onInitialized runs at once. Otherwise init resets every list,
	/// registers each entry of products (which must be filled first), queues onInitialized and
	/// starts Unity IAP. A second call before the store answers resets the lists again and queues
	/// its callback too.
	/// </summary>
	public static void init(System.Action onInitialized)
	{
		Log("start init");
		getInstance();
		if (IsInitialized() == true)
		{
			Log("IAPManager already inited");
			if (onInitialized != null)
				onInitialized();
			return;
		}

		availableProducts = new List<Product>();
		purchasedProducts = new List<Product>();
		listItemDiamondData = new ListIAPDiamondData();
		listItemDiamondData.products = new List<ItemDiamondData>();

		nonConsumableProducts = new ListNonConsumableProducts();
		nonConsumableProducts.products = new List<NonComsumableProduct>();
		var builder = UnityEngine.Purchasing.ConfigurationBuilder.Instance(UnityEngine.Purchasing.StandardPurchasingModule.Instance());
		foreach (IAPProduct product in products)
		{
			Log("add product to builder: id=" + product.productId + " type=" + product.productType);
			builder.AddProduct(product.productId, product.productType);
		}
		Log("UnityPurchasing.Initialize");
		pendingOnInitialized += onInitialized;
		UnityPurchasing.Initialize(instance, builder);
	}

	/// <summary>
	/// Handles each store product in turn. Available diamond packs that are also in products become
	/// ItemDiamondData. Other available non-consumables become NonComsumableProduct entries. Any
	/// product with a receipt is recorded as purchased, and a receipt for the ad-free id sets the
	/// flag.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Log("OnInitialized:");
		this.controller = controller;
		this.extensions = extensions;

		// Counts only diamond items added, so their index runs 0, 1, 2 even when other products
		// come between them.
		int order = 0;
		int isAdRemoved = 0;
		foreach (Product product in controller.products.all)
		{
			availableProducts.Add(product);
			string productId = product.definition.id;
			if (product.availableToPurchase)
			{
				if (isDiamondProduct(productId) == true)
				{
					Log("add Diamond item:" + product.definition.id);
					IAPProduct productData = getIAPProductData(productId);
					if (productData != null)
					{
						ItemDiamondData d = new ItemDiamondData();
						d.diamond = productData.value;
						d.multiples = 1;
						d.price = (float)product.metadata.localizedPrice;
						d.priceString = product.metadata.localizedPriceString;
						d.productId = productId;
						d.index = order;
						order++;
						listItemDiamondData.products.Add(d);
					}
				}
				else if (product.definition.type == ProductType.NonConsumable)
				{
					Log("NonConsumable:" + product.definition.id);
					NonComsumableProduct nonProduct = new NonComsumableProduct();
					nonProduct.productId = product.definition.id;
					nonProduct.title = product.metadata.localizedTitle;
					nonProduct.description = product.metadata.localizedDescription;
					nonProduct.localizedPrice = product.metadata.localizedPriceString;
					nonConsumableProducts.products.Add(nonProduct);
				}
			}

			if (product.hasReceipt)
			{
				purchasedProducts.Add(product);
				Log("purchased:" + product.definition.id);
				if (product.definition.id == AD_FREE_PRODUCT_ID)
				{
					isAdRemoved = 1; 
				}
			}
		}

		// Written on every initialization, so the flag drops to 0 when no ad-free receipt is
		// present.
		PlayerPrefs.SetInt(AD_FREE_KEY, isAdRemoved);
		PlayerPrefs.Save();

		// The cache is overwritten only when non-empty, so an empty answer leaves the earlier JSON
		// for getLocalDiamondData.
		if (listItemDiamondData.products.Count > 0)
		{
			string serializedProducts = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(listItemDiamondData);
			Log("save diamond products:" + serializedProducts);
			PlayerPrefs.SetString("diamond_products", serializedProducts);
		}

		if (nonConsumableProducts.products.Count > 0)
		{
			string serializedProducts = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(nonConsumableProducts);
			Log("save nonConsumableProducts:" + serializedProducts);
			PlayerPrefs.SetString("non_consumable_products", serializedProducts);
		}

		PurchaseListener.notifyOnProductInited();
		// The queue is taken and cleared before invoking, so a callback that calls init runs it
		// directly, since the store is up.
		System.Action callbacks = pendingOnInitialized;
		pendingOnInitialized = null;
		if (callbacks != null)
			callbacks();
	}

	/// <summary>
	/// When the key is missing or the JSON fails to parse, returns a new wrapper whose products is
	/// null; the log counts that as 0.
	/// </summary>
	public static ListNonConsumableProducts getLocalNonConsumableProducts()
	{
		ListNonConsumableProducts listData = new ListNonConsumableProducts();
		string s = PlayerPrefs.GetString("non_consumable_products", null);
		if (!string.IsNullOrEmpty(s))
		{
			try
			{
				listData = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<ListNonConsumableProducts>(s);
			}
			catch (System.Exception e)
			{
				Log("getLocalNonConsumableProducts exception:" + e.Message);
			}
		}
		Log("getLocalNonConsumableProducts: data=" + s + "; count=" + (listData.products != null ? listData.products.Count : 0));
		return listData;
	}

	public static ListNonConsumableProducts getListNonConsumableProducts()
	{
		return nonConsumableProducts;
	}

	/// <summary>
	/// Same fallback as getLocalNonConsumableProducts: a new wrapper with null products when data
	/// is missing or bad.
	/// </summary>
	public static ListIAPDiamondData getLocalDiamondData()
	{
		ListIAPDiamondData listData = new ListIAPDiamondData();
		string s = PlayerPrefs.GetString("diamond_products", null);
		if (!string.IsNullOrEmpty(s))
		{
			try
			{
				listData = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<ListIAPDiamondData>(s);
			}
			catch (System.Exception e)
			{
				Log("getLocalNonConsumableProducts exception:" + e.Message);
			}
		}
		return listData;
	}

	/// <summary>
	/// The in-memory list built in OnInitialized. It is null before init and empty until the store
	/// answers.
	/// </summary>
	public static ListIAPDiamondData getListItemDiamondData()
	{
		return listItemDiamondData;
	}

	/// <summary>
	/// Only logs; callbacks queued by init are not run.
	/// </summary>
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Log("OnInitializeFailed");
	}

	static IAPProduct getIAPProductData(string productId)
	{
		foreach (IAPProduct p in products)
		{
			if (p.productId.Equals(productId))
				return p;
		}
		return null;
	}

	static ItemDiamondData getItemDiamondData(string productId)
	{
		foreach (ItemDiamondData itemData in listItemDiamondData.products)
		{
			if (itemData.productId.Equals(productId))
				return itemData;
		}
		return null;
	}

	Product getAvailableProduct(string productId)
	{
		foreach (Product p in IAPManager.availableProducts)
		{
			if (p.definition.id.Equals(productId))
				return p;
		}
		return null;
	}

	/// <summary>
	/// Any id containing diamondpack counts, case-sensitively; null or empty returns false.
	/// </summary>
	public static bool isDiamondProduct(string productId)
	{
		if (!string.IsNullOrEmpty(productId) && (productId.Contains("diamondpack")))
			return true;
		return false;
	}

	/// <summary>
	/// Returns Complete on every path, including an empty id or a product not in availableProducts.
	/// For a known product it adds the localized price to total spend. It credits diamonds only
	/// when the id is in listItemDiamondData, notifies listeners and unlocks first_purchase the
	/// first time.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		Log("ProcessPurchase:" + e);
		string productId = e.purchasedProduct.definition.id;
		if (string.IsNullOrEmpty(productId))
		{
			Debug.LogError("ProcessPurchase Error: no product id");
			return PurchaseProcessingResult.Complete;
		}

		Product product = getAvailableProduct(productId);
		if (product == null)
		{
			Debug.LogError("ProcessPurchase Error: unexpected product");
			return PurchaseProcessingResult.Complete;
		}

		float price = (float)product.metadata.localizedPrice;
		UserProperties.totalMoneySpend += price;
		ItemDiamondData itemData = getItemDiamondData(productId);
		if (itemData != null) // la goi diamond, give user item day
		{
			RubyAnalytics.logEventActionLabel("diamond_purchase", "package", productId,
				"state", "success");
			Diamond.updateUserDiamond(itemData.diamond);
			Diamond.logEventCurrencyIncome("iap", itemData.diamond);
		}

		PurchaseListener.notifyOnPurchaseSuccess(productId);

		if (CloudOnce.Achievements.first_purchase.getLocalLevel() == 0)
			AchievementHelper.unlockAchievement("first_purchase");

		return PurchaseProcessingResult.Complete;
	}

	internal static void restorePurchasesIOS(OnComplete onComplete)
	{
	}

	/// <summary>
	/// Forwards the product and failure reason to PurchaseListener.
	/// </summary>
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		Log("OnPurchaseFailed" + p.ToString());
		PurchaseListener.notifyOnPurchaseFailure(i, p);
	}

	private bool productIsDiamondPack(Product product)
	{
		return (product.definition.id.Contains("diamondpack"));
	}

	public void OnPurchaseClicked(string productId)
	{
		purchaseProduct(productId);
	}

	/// <summary>
	/// Only logs before initialization, or when the id is unknown or not purchasable. Otherwise it
	/// starts the purchase, whose result arrives in ProcessPurchase or OnPurchaseFailed.
	/// </summary>
	public void purchaseProduct(string productId)
	{
		if (IsInitialized() == false)
		{
			Log("BuyProductID FAIL. Not initialized.");
			return;
		}
		// If Purchasing has been initialized ...
		Product product = controller.products.WithID(productId);
		if (product != null && product.availableToPurchase == true)
		{
			Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
			controller.InitiatePurchase(product);
		}
		// Otherwise ...
		else
		{
			// ... report the product look-up failure situation  
			Log("TwistIAP:IAPDiamond BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
		}
	}

	/// <summary>
	/// True only once OnInitialized has stored both controller and extensions.
	/// </summary>
	static bool IsInitialized()
	{
		return instance != null && instance.controller != null && instance.extensions != null;
	}

	/// <summary>
	/// Before initialization it starts init and returns false. After that it checks only the
	/// receipts seen when the store initialised.
	/// </summary>
	public static bool isPurchased(string productId)
	{
		if (IsInitialized() == false)
		{
			IAPManager.init(null);
			return false;
		}
		foreach (Product p in purchasedProducts)
		{
			if (productId.Equals(p.definition.id))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Reads the PlayerPrefs flag, so it works before the store answers, using the last value
	/// OnInitialized wrote; a missing key gives false.
	/// </summary>
	public static bool isUnlockAds()
	{
		var state = PlayerPrefs.GetInt(AD_FREE_KEY, 0) == 1;
		Log("isUnlocked = " + state);
		return state;
	}
}

/// <summary>
/// Store metadata for a non-consumable, filled in OnInitialized and cached as JSON under
/// non_consumable_products.
/// </summary>
public class NonComsumableProduct
{
	public string productId;
	public string title;
	public string description;
	public string localizedPrice;
}

public class ListNonConsumableProducts
{
	public List<NonComsumableProduct> products;
}
