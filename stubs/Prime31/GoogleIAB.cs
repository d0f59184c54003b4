// Stand-in for Prime31 Google In-App Billing (IAB) for Android. Nobody pays here: every purchase fails as
// "not paid", except ONE purchase after the test-only call GoogleIAB.ApproveNextPurchaseForTest().
// The inventory holds no purchases; each sku asked gets a GoogleSkuInfo priced "$1.99".
// Events are raised synchronously inside the calls (subscribe first).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class GoogleSkuInfo
	{
		public string productId { get; set; }
		public string price { get; set; }
	}

	public class GooglePurchase
	{
		public string productId { get; set; }
	}

	public static class GoogleIABManager
	{
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

		internal static void RaiseInventory(List<GooglePurchase> p, List<GoogleSkuInfo> s) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(p, s); }
		internal static void RaisePurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void RaisePurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
		internal static void RaiseConsumeSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
	}

	public static class GoogleIAB
	{
		const string NotPaidMessage = "user cancelled / not paid";

		static bool approveNext;
		static readonly List<string> owned = new List<string>();

		/// <summary>Extra, TEST ONLY (the host must never call it): the next purchaseProduct succeeds, once.</summary>
		public static void ApproveNextPurchaseForTest() { approveNext = true; }

		public static void init(string publicKey)
		{
			Debug.Log("[IAB] billing ready");
		}

		public static void queryInventory(string[] skus)
		{
			List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
			if (skus != null)
				foreach (string sku in skus)
					infos.Add(new GoogleSkuInfo { productId = sku, price = "$1.99" });
			GoogleIABManager.RaiseInventory(new List<GooglePurchase>(), infos);
		}

		public static void purchaseProduct(string sku)
		{
			if (approveNext)
			{
				approveNext = false;
				GooglePurchase p = new GooglePurchase { productId = sku };
				owned.Add(sku);
				Debug.Log("[IAB] purchase approved (test) " + sku);
				GoogleIABManager.RaisePurchaseSucceeded(p);
				return;
			}
			Debug.Log("[IAB] purchase failed, not paid: " + sku);
			GoogleIABManager.RaisePurchaseFailed(NotPaidMessage, 1);
		}

		public static void consumeProduct(string sku)
		{
			if (!owned.Remove(sku))
			{
				Debug.Log("[IAB] nothing to consume: " + sku);
				return;
			}
			Debug.Log("[IAB] consumed " + sku);
			GoogleIABManager.RaiseConsumeSucceeded(new GooglePurchase { productId = sku });
		}
	}
}
