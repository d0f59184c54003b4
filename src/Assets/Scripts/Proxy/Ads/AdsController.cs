/*
 * Drives the ads SDK: it is initialized once, on first use. ShowAds plays an interstitial only
 * while Account.IsAdsEnabled. ShowRewardedAds plays a video that credits REWARD_COINS to
 * Account.Coins, and shows them on the HUD, only when watched to the end. Both return early when
 * their placement is not ready.
 */
using UnityEngine;
using UnityEngine.Advertisements;

// Unity Ads: an interstitial between chapters (free version only) and a rewarded video for coins.
public static class AdsController
{
	const string GAME_ID = "1234567";
	const string INTERSTITIAL_PLACEMENT = "video";
	const string REWARDED_PLACEMENT = "rewardedVideo";
	// a rewarded video watched to the end gives this many coins
	public const int REWARD_COINS = 50;

	static bool isInitialized;

	static void Init()
	{
		if (isInitialized)
			return;
		isInitialized = true;
		// The second argument is the test-mode flag, here off.
		Advertisement.Initialize(GAME_ID, false);
	}

	public static void ShowAds()
	{
		if (!Account.IsAdsEnabled)
			return;
		Init();
		if (!Advertisement.IsReady(INTERSTITIAL_PLACEMENT))
			return;

		ShowOptions options = new ShowOptions();
		options.resultCallback = result => Debug.Log("Interstitial ad: " + result);
		Advertisement.Show(INTERSTITIAL_PLACEMENT, options);
	}

	public static void ShowRewardedAds()
	{
		Init();
		if (!Advertisement.IsReady(REWARDED_PLACEMENT))
		{
			Debug.Log("Rewarded ad not ready");
			return;
		}

		ShowOptions options = new ShowOptions();
		options.resultCallback = OnRewardedResult;
		Advertisement.Show(REWARDED_PLACEMENT, options);
	}

	static void OnRewardedResult(ShowResult result)
	{
		Debug.Log("Rewarded ad: " + result);
		if (result != ShowResult.Finished)
			return;

		// Going through Coins saves the total and raises OnCoinsChanged before the HUD shows +50.
		Account.Coins += REWARD_COINS;
		HUD hud = HUD.Instance();
		if (hud != null)
			hud.ShowAddCoins(REWARD_COINS);
	}
}
