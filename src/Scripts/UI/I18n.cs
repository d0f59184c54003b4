/*
 * Keeps two lazily loaded string tables in static fields: one for the current Account.Language,
 * reloaded whenever that setting changes, and English, loaded once and reused as the current table
 * when English is selected.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

// String tables: Resources/I18n/<Language>.xml, e.g.
//   <strings>
//     <s k="ui.dialog.yes">Yes</s>
//   </strings>
// A key is looked up in Account.Language, then in English; a missing key comes back as itself.
public static class I18n
{
	const string FOLDER = "I18n/";

	public static List<SystemLanguage> allowedLanguages = new List<SystemLanguage>
	{
		SystemLanguage.English,
		SystemLanguage.French
	};

	static Dictionary<string, string> english;
	static Dictionary<string, string> second;
	static SystemLanguage secondLanguage;

	public static string GetString(string key)
	{
		if (string.IsNullOrEmpty(key))
			return string.Empty;

		// Compares against the language the table was loaded for, so a change of Account.Language
		// takes effect on the next lookup.
		if (second == null || secondLanguage != Account.Language)
			LoadSecondLanguage();

		string text;
		if (second.TryGetValue(key, out text))
			return text;
		if (english == null)
			english = LoadTable(SystemLanguage.English);
		if (english.TryGetValue(key, out text))
			return text;
		return key;
	}

	public static void LoadSecondLanguage()
	{
		secondLanguage = Account.Language;
		if (secondLanguage == SystemLanguage.English)
		{
			if (english == null)
				english = LoadTable(SystemLanguage.English);
			second = english;
		}
		else
		{
			second = LoadTable(secondLanguage);
		}
	}

	static Dictionary<string, string> LoadTable(SystemLanguage language)
	{
		Dictionary<string, string> table = new Dictionary<string, string>();
		TextAsset asset = Resources.Load(FOLDER + language, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			Debug.Log("I18n: no string table for " + language);
			// A missing file gives an empty table, so every key falls through to English and then
			// to the key itself.
			return table;
		}

		try
		{
			foreach (XElement element in XDocument.Parse(asset.text).Root.Elements("s"))
			{
				XAttribute key = element.Attribute("k");
				if (key != null)
					table[key.Value] = element.Value.Replace("\\n", "\n");
			}
		}
		catch (Exception ex)
		{
			// XDocument.Parse reads the whole text before any entry is added, so a malformed file
			// leaves the table empty.
			Debug.Log("I18n: string table " + language + " unreadable: " + ex.Message);
		}
		return table;
	}
}
