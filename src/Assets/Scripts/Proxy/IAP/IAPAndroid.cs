using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

// Real-money items through Google billing: the shop's premium items (a premium ShopItemData's `path`
// is one of SKUS): coin packs, consumed for coins, and the full game's unlock (SKUS[3]).
public class IAPAndroid
{
	const string PUBLIC_KEY = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAschoolgame";
	public const int GAME_UNLOCK_INDEX = 3;

	public static string[] SKUS = new string[]
	{
		"com.sample.schoolgame.coins1",
		"com.sample.schoolgame.coins2",
		"com.sample.schoolgame.coins3",
		"com.sample.schoolgame.unlock"
	};

	// coins given by the coin packs SKUS[0..2]
	static readonly int[] PACK_COINS = { 300, 1000, 2000 };

	public static List<GoogleSkuInfo> inventory = new List<GoogleSkuInfo>();

	public static event Action<List<GoogleSkuInfo>> OnInventoryFetched;
	public static event Action OnBoughtGameUnlock;

	static IAPAndroid instance;

	public static IAPAndroid Instance()
	{
		if (instance == null)
		{
			instance = new IAPAndroid();
			instance.Init();
		}
		return instance;
	}

	public static void BuyIAP(string sku)
	{
		Instance();
		if (Array.IndexOf(SKUS, sku) < 0)
		{
			Debug.Log("IAP: unknown product " + sku);
			return;
		}
		Debug.Log("IAP: buying " + sku);
		GoogleIAB.purchaseProduct(sku);
	}

	void Init()
	{
		GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
		GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent += OnConsumeSucceeded;

		GoogleIAB.init(PUBLIC_KEY);
		GoogleIAB.queryInventory(SKUS);
	}

	void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		inventory = skus ?? new List<GoogleSkuInfo>();

		// purchases the store already knows of (bought earlier or on another device)
		if (purchases != null)
		{
			foreach (GooglePurchase purchase in purchases)
			{
				ApplyPurchase(purchase.productId, false);
			}
		}

		if (OnInventoryFetched != null)
			OnInventoryFetched(inventory);
	}

	void OnPurchaseSucceeded(GooglePurchase purchase)
	{
		Debug.Log("IAP: bought " + purchase.productId);
		ApplyPurchase(purchase.productId, true);
	}

	void OnPurchaseFailed(string error, int response)
	{
		Debug.Log(string.Format("IAP: purchase failed ({0}): {1}", response, error));
	}

	// a coin pack gives its coins once the store has consumed it
	void OnConsumeSucceeded(GooglePurchase purchase)
	{
		int pack = Array.IndexOf(SKUS, purchase.productId);
		if (pack < 0 || pack >= PACK_COINS.Length)
			return;
		Account.Coins += PACK_COINS[pack];
		Debug.Log(string.Format("IAP: +{0} coins", PACK_COINS[pack]));
	}

	static void ApplyPurchase(string productId, bool isNewPurchase)
	{
		int index = Array.IndexOf(SKUS, productId);
		if (index >= 0 && index < PACK_COINS.Length)
		{
			GoogleIAB.consumeProduct(productId);
			return;
		}

		// the unlock and any other premium item: the shop shows it as owned
		foreach (ShopItemData item in ShopScreen.GetShopMeta().shopItemData)
		{
			if (item.itemType == ShopItemData.ItemType.premium && item.path == productId
				&& !Account.OwnedShopItems.Contains(item.id))
			{
				Account.OwnedShopItems.Add(item.id);
			}
		}

		if (index == GAME_UNLOCK_INDEX && Account.IsAdsEnabled)
		{
			Account.IsAdsEnabled = false;
			Account.Save();
			if (isNewPurchase && OnBoughtGameUnlock != null)
				OnBoughtGameUnlock();
			return;
		}
		Account.Save();
	}
}
