/*
 * Holds a player's account data in two forms: a serializable record of progress, owned shop items,
 * coins, exam answers, the ads flag and witness ids, and a settings object that round-trips
 * through Unity's PlayerPrefs. Save writes each setting under a key equal to its field name,
 * storing bools as 1 or 0 and enums as their integer values. Load reads each key back and falls
 * back to a default when the key is absent. Key bindings are stored as KeyCode names and parsed
 * back into KeyCode values on load, and appearance data is saved and loaded through
 * PlayerAppearanceMeta in the same calls.
 */
using System.Collections.Generic;

/// <summary>
/// Lists start empty rather than null and ads default to enabled, so a fresh record can be filled
/// in without null checks.
/// </summary>
[System.Serializable]
public class AccountStorableData
{
	public int levelsPassed;
	public List<int> ownedShopItems = new List<int>();
	public int coins;
	public List<int> availableExamAnswers = new List<int>();
	public bool isAdsEnabled = true;
	public List<int> witnessIds = new List<int>();
}

/// <summary>
/// The string key fields are what gets persisted. Each has a KeyCode twin with a trailing
/// underscore that Load fills by parsing the string, and Save ignores the twins, so a rebinding
/// must update the string for it to survive a reload.
/// </summary>
public class AccountStorablePrefs
{
	public int levelsPassed;

	public UnityEngine.SystemLanguage language;
	public Account.CameraStyle cameraStyle;
	public Account.VisualSettings visualSettings;
	public float cameraDistance;

	public float mouseSensivity;
	public float volume;
	public float musicVolume;

	public string keyForward;
	public string keyBack;
	public string keyLeft;
	public string keyRight;
	public string keySwitchWeapon;
	public string keyUse;
	public string keyAttack;
	public string keyRun;
	public string keyCamDist;

	public UnityEngine.KeyCode keyForward_;
	public UnityEngine.KeyCode keyBack_;
	public UnityEngine.KeyCode keyLeft_;
	public UnityEngine.KeyCode keyRight_;
	public UnityEngine.KeyCode keySwitchWeapon_;
	public UnityEngine.KeyCode keyUse_;
	public UnityEngine.KeyCode keyAttack_;
	public UnityEngine.KeyCode keyRun_;
	public UnityEngine.KeyCode keyCamDist_;

	public bool isHintEnabled = true;

	/// <summary>
	/// Created eagerly so Save and Load can call into it without a null check.
	/// </summary>
	public PlayerAppearanceMeta playerAppearanceMeta = new PlayerAppearanceMeta();

	public bool isMusicEnabled = true;
	public bool isFpsLocked = true;
	public bool isLoginGPGS = true;

	public void Save()
	{
		UnityEngine.PlayerPrefs.SetInt("isHintEnabled", isHintEnabled ? 1 : 0);
		UnityEngine.PlayerPrefs.SetInt("levelsPassed", levelsPassed);
		UnityEngine.PlayerPrefs.SetInt("isMusicEnabled", isMusicEnabled ? 1 : 0);
		UnityEngine.PlayerPrefs.SetInt("isFpsLocked", isFpsLocked ? 1 : 0);
		// The stored value is the current Prime31 Play Games sign-in state, not the isLoginGPGS
		// field, so changing the field alone does not change what is saved.
		UnityEngine.PlayerPrefs.SetInt("isLoginGPGS", Prime31.PlayGameServices.isSignedIn() ? 1 : 0);

		// Enums are written as their numeric value, and Load casts the int back without checking
		// it against the enum's members.
		UnityEngine.PlayerPrefs.SetInt("language", (int)language);
		UnityEngine.PlayerPrefs.SetInt("cameraStyle", (int)cameraStyle);
		UnityEngine.PlayerPrefs.SetFloat("cameraDistance", cameraDistance);
		UnityEngine.PlayerPrefs.SetInt("visualSettings", (int)visualSettings);
		UnityEngine.PlayerPrefs.SetFloat("mouseSensivity", mouseSensivity);
		UnityEngine.PlayerPrefs.SetFloat("volume", volume);
		UnityEngine.PlayerPrefs.SetFloat("musicVolume", musicVolume);

		UnityEngine.PlayerPrefs.SetString("keyForward", keyForward);
		UnityEngine.PlayerPrefs.SetString("keyBack", keyBack);
		UnityEngine.PlayerPrefs.SetString("keyLeft", keyLeft);
		UnityEngine.PlayerPrefs.SetString("keyRight", keyRight);
		UnityEngine.PlayerPrefs.SetString("keySwitchWeapon", keySwitchWeapon);
		UnityEngine.PlayerPrefs.SetString("keyUse", keyUse);
		UnityEngine.PlayerPrefs.SetString("keyAttack", keyAttack);
		UnityEngine.PlayerPrefs.SetString("keyRun", keyRun);
		UnityEngine.PlayerPrefs.SetString("keyCamDist", keyCamDist);

		playerAppearanceMeta.Save();
	}

	/// <summary>
	/// Builds a fresh instance and fills each field independently, so a store missing some keys, as
	/// on a first run, yields defaults only for those keys.
	/// </summary>
	public static AccountStorablePrefs Load()
	{
		AccountStorablePrefs result = new AccountStorablePrefs();

		if (UnityEngine.PlayerPrefs.HasKey("isHintEnabled")) {
			// Only a stored 1 reads as true; any other integer, for example 2, loads as false.
			result.isHintEnabled = UnityEngine.PlayerPrefs.GetInt("isHintEnabled") == 1;
		} else {
			result.isHintEnabled = true;
		}

		if (UnityEngine.PlayerPrefs.HasKey("levelsPassed")) {
			result.levelsPassed = UnityEngine.PlayerPrefs.GetInt("levelsPassed");
		} else {
			result.levelsPassed = 0;
		}

		if (UnityEngine.PlayerPrefs.HasKey("isMusicEnabled")) {
			result.isMusicEnabled = UnityEngine.PlayerPrefs.GetInt("isMusicEnabled") == 1;
		} else {
			result.isMusicEnabled = true;
		}

		if (UnityEngine.PlayerPrefs.HasKey("isFpsLocked")) {
			result.isFpsLocked = UnityEngine.PlayerPrefs.GetInt("isFpsLocked") == 1;
		} else {
			result.isFpsLocked = true;
		}

		if (UnityEngine.PlayerPrefs.HasKey("isLoginGPGS")) {
			result.isLoginGPGS = UnityEngine.PlayerPrefs.GetInt("isLoginGPGS") == 1;
		} else {
			result.isLoginGPGS = true;
		}

		if (UnityEngine.PlayerPrefs.HasKey("language")) {
			result.language = (UnityEngine.SystemLanguage)UnityEngine.PlayerPrefs.GetInt("language");
		} else {
			// With no saved language, the device language is used if I18n.allowedLanguages
			// contains it; otherwise English is used, so a device set to an unsupported language
			// starts in English.
			result.language = I18n.allowedLanguages.Contains(UnityEngine.Application.systemLanguage)
				? UnityEngine.Application.systemLanguage
					: UnityEngine.SystemLanguage.English;
		}
		if (UnityEngine.PlayerPrefs.HasKey("cameraStyle")) {
			result.cameraStyle = (Account.CameraStyle)UnityEngine.PlayerPrefs.GetInt("cameraStyle");
		} else {
			result.cameraStyle = Account.CameraStyle.action;
		}
		// Defaults here are a camera distance of 4, high visuals, mouse sensitivity 7, full volume
		// and music at 0.6.
		if (UnityEngine.PlayerPrefs.HasKey("cameraDistance")) {
			result.cameraDistance = UnityEngine.PlayerPrefs.GetFloat("cameraDistance");
		} else {
			result.cameraDistance = 4;
		}
		if (UnityEngine.PlayerPrefs.HasKey("visualSettings")) {
			result.visualSettings = (Account.VisualSettings)UnityEngine.PlayerPrefs.GetInt("visualSettings");
		} else {
			result.visualSettings = Account.VisualSettings.high;
		}
		if (UnityEngine.PlayerPrefs.HasKey("mouseSensivity")) {
			result.mouseSensivity = UnityEngine.PlayerPrefs.GetFloat("mouseSensivity");
		} else {
			result.mouseSensivity = 7f;
		}
		if (UnityEngine.PlayerPrefs.HasKey("volume")) {
			result.volume = UnityEngine.PlayerPrefs.GetFloat("volume");
		} else {
			result.volume = 1;
		}
		if (UnityEngine.PlayerPrefs.HasKey("musicVolume")) {
			result.musicVolume = UnityEngine.PlayerPrefs.GetFloat("musicVolume");
		} else {
			result.musicVolume = 0.6f;
		}
		if (UnityEngine.PlayerPrefs.HasKey("keyForward")) {
			result.keyForward = UnityEngine.PlayerPrefs.GetString("keyForward");
			// Enum.Parse throws ArgumentException if the stored text is not a KeyCode name; a
			// saved "W" parses back to KeyCode.W.
			result.keyForward_ = (UnityEngine.KeyCode)System.Enum.Parse(typeof(UnityEngine.KeyCode), result.keyForward);
		} else {
			// The default path sets both forms together, such as keyForward_ = KeyCode.W and
			// keyForward = "W", so they stay in step for the next Save.
			result.keyForward_ = UnityEngine.KeyCode.W;
			result.keyForward = UnityEngine.KeyCode.W.ToString();
		}
		if (UnityEngine.PlayerPrefs.HasKey("keyBack")) {
			result.keyBack = UnityEngine.PlayerPrefs.GetString("keyBack");
			result.keyBack_ = (UnityEngine.KeyCode)System.Enum.Parse(typeof(UnityEngine.KeyCode), result.keyBack);
		} else {
			result.keyBack_ = UnityEngine.KeyCode.S;
			result.keyBack = UnityEngine.KeyCode.S.ToString();
		}
		if (UnityEngine.PlayerPrefs.HasKey("keyLeft")) {
			result.keyLeft = UnityEngine.PlayerPrefs.GetString("keyLeft");
			result.keyLeft_ = (UnityEngine.KeyCode)System.Enum.Parse(typeof(UnityEngine.KeyCode), result.keyLeft);
		} else {
			result.keyLeft_ = UnityEngine.KeyCode.A;
			result.keyLeft = UnityEngine.KeyCode.A.ToString();
		}
		if (UnityEngine.PlayerPrefs.HasKey("keyRight")) {
			result.keyRight = UnityEngine.PlayerPrefs.GetString("keyRight");
			result.keyRight_ = (UnityEngine.KeyCode)System.Enum.Parse(typeof(UnityEngine.KeyCode), result.keyRight);
		} else {
			result.keyRight_ = UnityEngine.KeyCode.D;
			result.keyRight = UnityEngine.KeyCode.D.ToString();
		}
		// Defaults continue the WASD layout: Q to switch weapon, E to use, left mouse button to
		// attack, left shift to run and V for camera distance.
		if (UnityEngine.PlayerPrefs.HasKey("keySwitchWeapon")) {
			result.keySwitchWeapon = UnityEngine.PlayerPrefs.GetString("keySwitchWeapon");
			result.keySwitchWeapon_ = (UnityEngine.KeyCode)System.Enum.Parse(typeof(UnityEngine.KeyCode), result.keySwitchWeapon);
		} else {
			result.keySwitchWeapon_ = UnityEngine.KeyCode.Q;
			result.keySwitchWeapon = UnityEngine.KeyCode.Q.ToString();
		}
		if (UnityEngine.PlayerPrefs.HasKey("keyUse")) {
			result.keyUse = UnityEngine.PlayerPrefs.GetString("keyUse");
			result.keyUse_ = (UnityEngine.KeyCode)System.Enum.Parse(typeof(UnityEngine.KeyCode), result.keyUse);
		} else {
			result.keyUse_ = UnityEngine.KeyCode.E;
			result.keyUse = UnityEngine.KeyCode.E.ToString();
		}
		if (UnityEngine.PlayerPrefs.HasKey("keyAttack")) {
			result.keyAttack = UnityEngine.PlayerPrefs.GetString("keyAttack");
			result.keyAttack_ = (UnityEngine.KeyCode)System.Enum.Parse(typeof(UnityEngine.KeyCode), result.keyAttack);
		} else {
			result.keyAttack_ = UnityEngine.KeyCode.Mouse0;
			result.keyAttack = UnityEngine.KeyCode.Mouse0.ToString();
		}
		if (UnityEngine.PlayerPrefs.HasKey("keyRun")) {
			result.keyRun = UnityEngine.PlayerPrefs.GetString("keyRun");
			result.keyRun_ = (UnityEngine.KeyCode)System.Enum.Parse(typeof(UnityEngine.KeyCode), result.keyRun);
		} else {
			result.keyRun_ = UnityEngine.KeyCode.LeftShift;
			result.keyRun = UnityEngine.KeyCode.LeftShift.ToString();
		}
		if (UnityEngine.PlayerPrefs.HasKey("keyCamDist")) {
			result.keyCamDist = UnityEngine.PlayerPrefs.GetString("keyCamDist");
			result.keyCamDist_ = (UnityEngine.KeyCode)System.Enum.Parse(typeof(UnityEngine.KeyCode), result.keyCamDist);
		} else {
			result.keyCamDist_ = UnityEngine.KeyCode.V;
			result.keyCamDist = UnityEngine.KeyCode.V.ToString();
		}

		// Appearance data is loaded after the settings, matching Save, which writes it last.
		result.playerAppearanceMeta.Load();

		return result;
	}
}
