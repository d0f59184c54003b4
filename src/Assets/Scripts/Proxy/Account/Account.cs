/*
 * Keeps two stores: progress (coins, chapters passed, owned items, witness ids, exam answers),
 * read lazily from XML in PlayerPrefs, and settings held in AccountStorablePrefs. The first read
 * of Data loads the progress, adds the sign-in and snapshot handlers once, and asks for the cloud
 * snapshot if the player is already signed in. A loaded snapshot replaces the local progress when
 * HasMoreProgress says it is ahead. Save writes the progress XML and, when signed in, uploads it
 * as the snapshot; SavePrefs writes only the settings. Setters save first and then raise their
 * change event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Prime31;
using UnityEngine;

// The player's progress (in PlayerPrefs and, when signed in to Play Games, a cloud snapshot) and settings.
public static class Account
{
	/// <summary>
	/// Stored in the settings; changing it through Camera_Style raises OnCameraStyleChanged.
	/// </summary>
	public enum CameraStyle
	{
		rpg,
		action,
		classic
	}

	public enum VisualSettings
	{
		low,
		high
	}

	/// <summary>
	/// PlayerPrefs key under which Save writes the progress XML and LoadData reads it.
	/// </summary>
	const string DATA_KEY = "accountData";
	/// <summary>
	/// The same snapshot name is used for loading and saving, so upload and download go to one
	/// slot.
	/// </summary>
	const string SNAPSHOT_NAME = "progress";
	// a passed chapter gives 100 coins per chapter number (chapter 1: 100, chapter 9: 900), on every pass
	const int COINS_PER_CHAPTER = 100;

	/// <summary>
	/// Raised with the new total after a change through Coins, and after a cloud snapshot replaces
	/// the data.
	/// </summary>
	public static event Action<int> OnCoinsChanged;
	public static event Action<CameraStyle> OnCameraStyleChanged;
	public static event Action<float> OnCameraDistanceChanged;
	public static event Action<bool> OnMusicEnabled;
	public static event Action<float> OnMusicVolumeChanged;

	/// <summary>
	/// Null until first read through Data; OnSnapshotLoaded swaps in the cloud copy.
	/// </summary>
	static AccountStorableData data;
	static AccountStorablePrefs prefs;
	/// <summary>
	/// Set on the first load, so the two handlers are added only once.
	/// </summary>
	static bool isListeningToCloud;

	static AccountStorableData Data
	{
		get
		{
			if (data == null)
			{
				data = LoadData();
				if (!isListeningToCloud)
				{
					isListeningToCloud = true;
					GPGManager.authenticationSucceededEvent += OnSignedIn;
					GPGManager.loadSnapshotSucceededEvent += OnSnapshotLoaded;
				}
				// A sign-in that already happened was before the handler was added, so the
				// snapshot is requested now; the answer arrives later through OnSnapshotLoaded.
				if (PlayGameServices.isSignedIn())
				{
					PlayGameServices.loadSnapshot(SNAPSHOT_NAME);
				}
			}
			return data;
		}
	}

	static AccountStorablePrefs Prefs
	{
		get
		{
			if (prefs == null)
			{
				prefs = AccountStorablePrefs.Load();
			}
			return prefs;
		}
	}

	//
	// Progress
	//
	public static int Coins
	{
		get { return Data.coins; }
		set
		{
			// Negative totals clamp to 0: with 30 coins, Coins -= 50 stores 0, and the event gets
			// the clamped value.
			Data.coins = Mathf.Max(0, value);
			Save();
			if (OnCoinsChanged != null)
				OnCoinsChanged(Data.coins);
		}
	}

	public static int LevelsPassed
	{
		get { return Data.levelsPassed; }
		set
		{
			// Any value at or above GameController.LEVELS_QUANTITY grants the items; ids already
			// owned are skipped, so the list gets no duplicates.
			Data.levelsPassed = value;
			// the last chapter passed unlocks the 'completegame' items
			if (value >= GameController.LEVELS_QUANTITY)
				foreach (ShopItemData item in ShopScreen.GetShopMeta().shopItemData)
					if (item.currencyType == ShopItemData.CurrencyType.completegame && !Data.ownedShopItems.Contains(item.id))
						Data.ownedShopItems.Add(item.id);
			// One Save covers both the new count and any granted items.
			Save();
		}
	}

	public static bool IsNewGame
	{
		// True only while no chapter has been passed (count 0 or below).
		get { return LevelsPassed < 1; }
	}

	// true until the full game is bought (IAPAndroid): the free version stops at chapter 5 and shows ads
	public static bool IsAdsEnabled
	{
		get { return Data.isAdsEnabled; }
		// This setter does not save; callers call Save afterwards, as ApplyPurchase does.
		set { Data.isAdsEnabled = value; }
	}

	public static List<int> OwnedShopItems
	{
		get { return Data.ownedShopItems; }
		// Null becomes an empty list, so readers can call Contains and Add without checks.
		set { Data.ownedShopItems = value ?? new List<int>(); }
	}

	public static List<int> WitnessIds
	{
		get { return Data.witnessIds; }
		set { Data.witnessIds = value ?? new List<int>(); }
	}

	public static List<int> AvailableExamAnswers
	{
		get { return Data.availableExamAnswers; }
		set { Data.availableExamAnswers = value ?? new List<int>(); }
	}

	public static void FillExamQuestions()
	{
		// Refills AvailableExamAnswers in place with the indices of the ExamData items: 4 items
		// give 0, 1, 2, 3. It does not save.
		TextAsset asset = (TextAsset)Resources.Load("Screens/Tests/ExamData", typeof(TextAsset));
		ExamMeta exam = (ExamMeta)new XmlSerializer(typeof(ExamMeta)).Deserialize(new StringReader(asset.text));
		AvailableExamAnswers.Clear();
		for (int i = 0; i < exam.examItemData.Length; i++)
		{
			AvailableExamAnswers.Add(i);
		}
	}

	public static void GiveRewardForPassedLevel(int level)
	{
		// Chapter 3 gives 300 coins; going through Coins saves and raises OnCoinsChanged.
		Coins += COINS_PER_CHAPTER * level;
		Debug.Log(string.Format("Chapter {0} passed: +{1} coins", level, COINS_PER_CHAPTER * level));
	}

	//
	// Settings
	//
	public static PlayerAppearanceMeta PlayerAppearance
	{
		get { return Prefs.playerAppearanceMeta; }
		set
		{
			// Stores a new instance built from value instead of the caller's object.
			Prefs.playerAppearanceMeta = new PlayerAppearanceMeta(value);
			SavePrefs();
		}
	}

	public static SystemLanguage Language
	{
		get { return Prefs.language; }
		set { Prefs.language = value; SavePrefs(); }
	}

	public static CameraStyle Camera_Style
	{
		get { return Prefs.cameraStyle; }
		set
		{
			Prefs.cameraStyle = value;
			SavePrefs();
			if (OnCameraStyleChanged != null)
				OnCameraStyleChanged(value);
		}
	}

	public static float CameraDistance
	{
		get { return Prefs.cameraDistance; }
		set
		{
			Prefs.cameraDistance = value;
			SavePrefs();
			if (OnCameraDistanceChanged != null)
				OnCameraDistanceChanged(value);
		}
	}

	public static VisualSettings Visual_Settings
	{
		get { return Prefs.visualSettings; }
		set { Prefs.visualSettings = value; SavePrefs(); }
	}

	public static float MouseSensivity
	{
		get { return Prefs.mouseSensivity; }
		set { Prefs.mouseSensivity = value; SavePrefs(); }
	}

	public static float Volume
	{
		get { return Prefs.volume; }
		// Clamped to 0..1, so 1.4 is stored as 1.
		set { Prefs.volume = Mathf.Clamp01(value); SavePrefs(); }
	}

	public static float MusicVolume
	{
		get { return Prefs.musicVolume; }
		set
		{
			// The event gets the clamped value, not the raw argument.
			Prefs.musicVolume = Mathf.Clamp01(value);
			SavePrefs();
			if (OnMusicVolumeChanged != null)
				OnMusicVolumeChanged(Prefs.musicVolume);
		}
	}

	public static bool IsMusicEnabled
	{
		get { return Prefs.isMusicEnabled; }
		set
		{
			Prefs.isMusicEnabled = value;
			SavePrefs();
			if (OnMusicEnabled != null)
				OnMusicEnabled(value);
		}
	}

	public static bool IsHintEnabled
	{
		get { return Prefs.isHintEnabled; }
		set { Prefs.isHintEnabled = value; SavePrefs(); }
	}

	public static bool IsFpsLocked
	{
		get { return Prefs.isFpsLocked; }
		set { Prefs.isFpsLocked = value; SavePrefs(); }
	}

	// whether the player was signed in to Play Games when the settings were last saved
	public static bool IsLoginGPGS
	{
		get { return Prefs.isLoginGPGS; }
	}

	//
	// Keys
	//
	public static KeyCode GetKeyForward() { return Prefs.keyForward_; }
	public static KeyCode GetKeyBack() { return Prefs.keyBack_; }
	public static KeyCode GetKeyLeft() { return Prefs.keyLeft_; }
	public static KeyCode GetKeyRight() { return Prefs.keyRight_; }
	public static KeyCode GetKeyRun() { return Prefs.keyRun_; }
	public static KeyCode GetKeySwitchWeapon() { return Prefs.keySwitchWeapon_; }
	public static KeyCode GetKeyUse() { return Prefs.keyUse_; }
	public static KeyCode GetKeyAttack() { return Prefs.keyAttack_; }
	public static KeyCode GetKeyCamDist() { return Prefs.keyCamDist_; }

	/// <summary>
	/// Each key setter keeps two fields in step: the KeyCode the getters return and its name, so
	/// KeyCode.W also stores "W".
	/// </summary>
	public static void SetKeyForward(KeyCode key) { Prefs.keyForward_ = key; Prefs.keyForward = key.ToString(); SavePrefs(); }
	public static void SetKeyBack(KeyCode key) { Prefs.keyBack_ = key; Prefs.keyBack = key.ToString(); SavePrefs(); }
	public static void SetKeyLeft(KeyCode key) { Prefs.keyLeft_ = key; Prefs.keyLeft = key.ToString(); SavePrefs(); }
	public static void SetKeyRight(KeyCode key) { Prefs.keyRight_ = key; Prefs.keyRight = key.ToString(); SavePrefs(); }
	public static void SetKeyRun(KeyCode key) { Prefs.keyRun_ = key; Prefs.keyRun = key.ToString(); SavePrefs(); }
	public static void SetKeySwitchWeapon(KeyCode key) { Prefs.keySwitchWeapon_ = key; Prefs.keySwitchWeapon = key.ToString(); SavePrefs(); }
	public static void SetKeyUse(KeyCode key) { Prefs.keyUse_ = key; Prefs.keyUse = key.ToString(); SavePrefs(); }
	public static void SetKeyAttack(KeyCode key) { Prefs.keyAttack_ = key; Prefs.keyAttack = key.ToString(); SavePrefs(); }
	public static void SetKeyCamDist(KeyCode key) { Prefs.keyCamDist_ = key; Prefs.keyCamDist = key.ToString(); SavePrefs(); }

	//
	// Storage
	//
	public static void Save()
	{
		// Keeps the settings' chapter count equal to the progress one before both are written.
		Prefs.levelsPassed = Data.levelsPassed;
		Prefs.Save();
		string xml = Serialize(Data);
		PlayerPrefs.SetString(DATA_KEY, xml);
		PlayerPrefs.Save();

		if (PlayGameServices.isSignedIn())
		{
			// UTF-8 bytes of the same XML, matching the decoding in OnSnapshotLoaded; the
			// description shows chapters and coins.
			PlayGameServices.saveSnapshot(SNAPSHOT_NAME, true, Encoding.UTF8.GetBytes(xml),
				string.Format("Chapters passed: {0}, coins: {1}", Data.levelsPassed, Data.coins));
		}
	}

	/// <summary>
	/// Settings only; progress is written by Save.
	/// </summary>
	static void SavePrefs()
	{
		Prefs.Save();
		PlayerPrefs.Save();
	}

	static AccountStorableData LoadData()
	{
		AccountStorableData result = null;
		if (PlayerPrefs.HasKey(DATA_KEY))
		{
			// Missing or unreadable XML leaves result null, so a fresh AccountStorableData is
			// used.
			result = Deserialize(PlayerPrefs.GetString(DATA_KEY));
		}
		if (result == null)
		{
			result = new AccountStorableData();
		}
		// older saves kept the chapters passed among the settings
		if (PlayerPrefs.HasKey("levelsPassed"))
		{
			// The larger count wins: XML 2 and the separate key 4 give 4.
			result.levelsPassed = Mathf.Max(result.levelsPassed, PlayerPrefs.GetInt("levelsPassed"));
		}
		return result;
	}

	static string Serialize(AccountStorableData value)
	{
		StringWriter writer = new StringWriter();
		new XmlSerializer(typeof(AccountStorableData)).Serialize(writer, value);
		return writer.ToString();
	}

	static AccountStorableData Deserialize(string xml)
	{
		// Empty input returns null, which callers treat like unreadable data.
		if (string.IsNullOrEmpty(xml))
			return null;
		try
		{
			AccountStorableData result = (AccountStorableData)new XmlSerializer(typeof(AccountStorableData)).Deserialize(new StringReader(xml));
			// Lists absent from the XML become empty, so later Contains, Count and Add work.
			if (result.ownedShopItems == null) result.ownedShopItems = new List<int>();
			if (result.witnessIds == null) result.witnessIds = new List<int>();
			if (result.availableExamAnswers == null) result.availableExamAnswers = new List<int>();
			return result;
		}
		catch (Exception ex)
		{
			// Any deserialization error is logged and returns null instead of throwing: LoadData
			// then starts fresh and OnSnapshotLoaded ignores the snapshot.
			Debug.Log("Account: saved data unreadable: " + ex.Message);
			return null;
		}
	}

	static void OnSignedIn(string playerId)
	{
		// Each sign-in requests the snapshot; the result arrives through OnSnapshotLoaded.
		PlayGameServices.loadSnapshot(SNAPSHOT_NAME);
	}

	// the cloud copy wins when it has more progress; the unlock stays as it is here (billing restores purchases)
	static void OnSnapshotLoaded(GPGSnapshot snapshot)
	{
		if (snapshot == null || !snapshot.hasDataAvailable || snapshot.data == null)
			return;
		AccountStorableData cloud = Deserialize(Encoding.UTF8.GetString(snapshot.data));
		if (cloud == null || !HasMoreProgress(cloud, Data))
			return;

		cloud.isAdsEnabled = Data.isAdsEnabled;
		// Replaces the object itself, so lists fetched earlier through OwnedShopItems and the like
		// belong to the old copy.
		data = cloud;
		Debug.Log(string.Format("Account: progress taken from the cloud (chapters passed: {0})", data.levelsPassed));
		// Writes the adopted copy to PlayerPrefs and, while signed in, back to the snapshot.
		Save();
		if (OnCoinsChanged != null)
			OnCoinsChanged(data.coins);
	}

	static bool HasMoreProgress(AccountStorableData a, AccountStorableData b)
	{
		// Compared in order: chapters passed, then owned item count, then coins. 5/2/100 beats
		// 5/2/80; a full tie is not more, so the local data stays.
		if (a.levelsPassed != b.levelsPassed)
			return a.levelsPassed > b.levelsPassed;
		if (a.ownedShopItems.Count != b.ownedShopItems.Count)
			return a.ownedShopItems.Count > b.ownedShopItems.Count;
		return a.coins > b.coins;
	}
}
