/*
 * Text tables are loaded on first use and cached: the English one for good, the current language's
 * until SetLocale drops it. GetText tries the current table, then English, then returns the key
 * unchanged. SetLocale also raises LanguageChange_Event so that shown text can be fetched again.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Localized text from Resources/Locale/{language}.xml; a key the language lacks shows the
/// English text, and an unknown key shows itself. The chosen language is saved.
/// </summary>
public static class LocaleManager {
	private const string DEFAULT_LANG = "en";
	private const string LANG_KEY = "Language";

	public static event System.Action LanguageChange_Event;

	private static string _curLang;
	private static Dictionary<string, string> _texts;
	private static Dictionary<string, string> _defaultTexts;

	public static string CurLang {
		get {
			if (_curLang == null) {
				// Read from PlayerPrefs only once; "en" when nothing is saved.
				_curLang = PlayerPrefs.GetString(LANG_KEY, DEFAULT_LANG);
			}
			return _curLang;
		}
	}

	public static void SetLocale(string lang) {
		_curLang = lang;
		// The next GetText loads the table of the new language.
		_texts = null;
		PlayerPrefs.SetString(LANG_KEY, lang);
		if (LanguageChange_Event != null) {
			LanguageChange_Event();
		}
	}

	public static string GetText(string key) {
		if (_defaultTexts == null) {
			_defaultTexts = Load(DEFAULT_LANG);
		}
		if (_texts == null) {
			_texts = Load(CurLang);
		}
		string text;
		if (_texts.TryGetValue(key, out text) || _defaultTexts.TryGetValue(key, out text)) {
			return text;
		}
		return key;
	}

	private static Dictionary<string, string> Load(string lang) {
		var result = new Dictionary<string, string>();
		TextAsset asset = Resources.Load("Locale/" + lang) as TextAsset;
		// A missing file gives an empty table, so every lookup falls through.
		if (asset != null) {
			foreach (XElement itm in XDocument.Parse(asset.text).Root.Elements("text")) {
				// A repeated key keeps its last value.
				result[(string)itm.Attribute("key")] = itm.Value;
			}
		}
		return result;
	}
}
