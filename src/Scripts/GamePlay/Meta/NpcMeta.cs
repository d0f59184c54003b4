/*
 * Defines plain data records for NPCs, levels, shop items and exam questions, marked Serializable
 * so Unity serializers can fill them, plus a player appearance record that stores itself in
 * PlayerPrefs. LevelMeta nests NpcMeta, which nests UsableObjectAndTimeMeta, while ShopMeta and
 * ExamMeta wrap arrays of items.
 */
using System;
using UnityEngine;

[Serializable]
public class NpcMeta
{
    public bool isMale = false;
    public int hair;
    public int face;
    public int legs;
    public int wear;
    public string tag;
    public int id;
    public UsableObjectAndTimeMeta[] usableObjectAndTimeMeta;
    public float x;
    public float y;
    public float z;
    public int faceAccessories;
    public string[] dialogReplies;

	/// <summary>
	/// Copies every field, but the two array fields copy only the reference, so changing an element
	/// through either instance changes both.
	/// </summary>
	public NpcMeta(NpcMeta m)
	{
		isMale = m.isMale;
		hair = m.hair;
		face = m.face;
		legs = m.legs;
		wear = m.wear;
		tag = m.tag;
		id = m.id;
		usableObjectAndTimeMeta = m.usableObjectAndTimeMeta;
		x = m.x;
		y = m.y;
		z = m.z;
		faceAccessories = m.faceAccessories;
		dialogReplies = m.dialogReplies;
	}

	/// <summary>
	/// Declaring the copy constructor removes the implicit parameterless one, so it is restated
	/// here.
	/// </summary>
	public NpcMeta () {}
}

/// <summary>
/// Field initializers act as defaults, and Load keeps them for any key missing from PlayerPrefs.
/// </summary>
public class PlayerAppearanceMeta
{
	public int legs = 1;
	public int hair = 12;
	public int faceAccessories = -1;
	public int headAccessories = -1;
	public int uniform = 0;

	public PlayerAppearanceMeta(){}
	
	public PlayerAppearanceMeta(PlayerAppearanceMeta m)
	{
		legs = m.legs;
		hair = m.hair;
		faceAccessories = m.faceAccessories;
		headAccessories = m.headAccessories;
		uniform = m.uniform;
	}

    /// <summary>
    /// Uses fixed global key names, so only one appearance can be stored, and each Save overwrites
    /// the previous one.
    /// </summary>
    public void Save()
    {
        PlayerPrefs.SetInt("legs", legs);
        PlayerPrefs.SetInt("hair", hair);
        PlayerPrefs.SetInt("faceAccessories", faceAccessories);
        PlayerPrefs.SetInt("headAccessories", headAccessories);
        PlayerPrefs.SetInt("uniform", uniform);
    }

    /// <summary>
    /// Reads each key only if it exists; for example, a fresh instance with no saved "hair" key
    /// keeps 12.
    /// </summary>
    public void Load()
    {
        if (PlayerPrefs.HasKey("legs"))
            legs = PlayerPrefs.GetInt("legs");
        if (PlayerPrefs.HasKey("hair"))
            hair = PlayerPrefs.GetInt("hair");
        if (PlayerPrefs.HasKey("faceAccessories"))
            faceAccessories = PlayerPrefs.GetInt("faceAccessories");
        if (PlayerPrefs.HasKey("headAccessories"))
            headAccessories = PlayerPrefs.GetInt("headAccessories");
        if (PlayerPrefs.HasKey("uniform"))
            uniform = PlayerPrefs.GetInt("uniform");
    }
}

[Serializable]
public class UsableObjectAndTimeMeta
{
    public string usableObject = string.Empty;
    public float startTime = 0;
    public float usingTime = 0;
}

[Serializable]
public class LevelMeta
{
    public NpcMeta[] npcs;
    public string levelGoalTitle = string.Empty;
    public string levelGoalInfo = string.Empty;
}

[Serializable]
public class ShopMeta
{
    public ShopItemData[] shopItemData;
}

[Serializable]
public class ShopItemData
{
    public enum ItemType
    {
        none,
        premium,
        weapon,
        hair,
        legs,
        faceAccessories,
        headAccessories,
        uniform
    }

    public enum CurrencyType
    {
        none,
        realmoney,
        virtualmoney,
        completegame
    }

    public int id;
    public ItemType itemType;
    public CurrencyType currencyType;
    public string title;
    public string description;
    public string icon;
    /// <summary>
    /// Price is stored as a string, so any numeric use needs parsing.
    /// </summary>
    public string price;
    public string path;
}

[Serializable]
public class ExamMeta
{
	public ExamItemData[] examItemData;
}

[Serializable]
public class ExamItemData
{
	public string question;
	public int correctAnswer;
	public string[] answer;
}
