/*
 * Loads the string table for the current language from an XML resource and serves lookups by key,
 * falling back to the key itself. Startup goes through SystemLoader: Awake registers it, and
 * StartLoad, which runs after its UserProperties dependency, picks the saved language or the
 * system locale. SetLanguage reloads the table, rewrites every registered LocalizedString,
 * optionally saves the choice and then raises LocalizationChanged, so listeners see the new table.
 */
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Text.RegularExpressions;
using Fenlera;
using UnityEngine;

public class Localization : Singleton<Localization>, ILoadableSystem {
	/// <summary>
	/// Marker in the XML text that LoadXml turns into Environment.NewLine.
	/// </summary>
	private static string LINE_BREAK = "{BR}";
	/// <summary>
	/// Null until the first LoadXml; lookups before that report no key.
	/// </summary>
	private Dictionary<string, string> lookUp;
	/// <summary>
	/// Set only after StartLoad has finished loading the saved language.
	/// </summary>
	private bool m_loaded = false;

	/// <summary>
	/// A LocalizedString removes its entry when destroyed. One that compares equal to null is
	/// skipped by UpdateUI.
	/// </summary>
	private ArrayList localizedStrings = new ArrayList();
	public Language language = Language.ENGLISH;

	public delegate void LocalizationListener(Language newLanguage);
	public event LocalizationListener LocalizationChanged;

	void Awake() {
		Singleton<SystemLoader>.Instance.RegisterLoadable(this, "Localization");
	}

	void OnDestroy() {
		// Drops all subscribers so the event keeps no listeners alive after this object is
		// destroyed.
		LocalizationChanged = null;
	}

	public void registerForUpdates(LocalizedString localizedString) {
		localizedStrings.Add(localizedString);
	}

	public void unregisterForUpdates(LocalizedString localizedString) {
		localizedStrings.Remove(localizedString);
	}

	public bool ContainsKey(string key) {
		if (lookUp != null) {
			if (lookUp.ContainsKey(key)) {
				return true;
			}
			return false;
		} else {
			return false;
		}
	}

	public string GetString(string key) {
		if (ContainsKey(key)) {
			return this.lookUp[key];
		}
		else {
			// A missing key comes back unchanged, so "quit_title" asked for before loading returns
			// "quit_title".
			return key;
		}
	}

	public string GetUpperCaseString(string key) {
		return this.GetString(key).ToUpper();
	}
	
	private void LoadXml() {
		// For Danish this is "lang/da/strings"; if Resources.Load finds nothing it returns null
		// and the text read below throws.
		string filePath = "lang/" + language.value + "/strings";
		TextAsset textAsset = (TextAsset)Resources.Load(filePath, typeof(TextAsset));
	
		XmlDocument xmlDoc = new XmlDocument(); // xmlDoc is the new xml document.
		// With no resolver, external DTDs and entities are not fetched.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(textAsset.text); // load the file.
		XmlNode root = xmlDoc.DocumentElement;
		// A fresh table replaces the previous language's entries.
		lookUp = new Dictionary<string, string>();

		foreach(XmlNode stringNode in root.ChildNodes) {
			if (stringNode.Attributes != null && stringNode.Attributes["name"] != null) {
				// When a name appears twice, the first entry wins.
				if (lookUp.ContainsKey(stringNode.Attributes["name"].Value)) {
					// Already inserted.
					continue;
				}

				string text = stringNode.InnerText;
				text = text.Replace(LINE_BREAK, System.Environment.NewLine);
				// Turns escapes such as \n or \t into real characters; an unrecognised escape
				// throws.
				text = Regex.Unescape(text);

				lookUp.Add(stringNode.Attributes["name"].Value, text);
			}
		}
	}

	private void UpdateUI() {
		// Each living registered string is sent its current text, with the key as fallback.
		foreach(LocalizedString localizedString in localizedStrings) {
			if (localizedString != null) {
				if (GetString(localizedString.key) != null) {
					localizedString.SetText(GetString(localizedString.key));
				} else {
					localizedString.SetText(localizedString.key);
				}
			}
		}
	}
	
	private Language GetLanguageFromLocale() {
		// Any system language outside the fifteen listed here falls back to English.
		switch (Application.systemLanguage)
		{
			case SystemLanguage.German:
				return Language.GERMAN;
			case SystemLanguage.Spanish:
				return Language.SPANISH;
			case SystemLanguage.Finnish:
				return Language.FINNISH;
			case SystemLanguage.French:
				return Language.FRENCH;
			case SystemLanguage.Italian:
				return Language.ITALIAN;
			case SystemLanguage.Dutch:
				return Language.DUTCH;
			case SystemLanguage.Polish:
				return Language.POLISH;
			case SystemLanguage.Swedish:
				return Language.SWEDISH;
			case SystemLanguage.Turkish:
				return Language.TURKISH;
			case SystemLanguage.Danish:
				return Language.DANISH;
			case SystemLanguage.English:
				return Language.ENGLISH;
			case SystemLanguage.Norwegian:
				return Language.NORWEGIAN;
			case SystemLanguage.Portuguese:
				return Language.PORTUGUESE;
			case SystemLanguage.Russian:
				return Language.RUSSIAN;
			case SystemLanguage.Greek:
				return Language.GREEK;
			default:
				return Language.ENGLISH;
		}
	}

	public void SetLanguage(string lang, bool shouldSave = true) {
		// Codes are matched exactly; null, an unknown code or a different case such as "FR" falls
		// back to the system locale.
		if (Language.GERMAN.isLanguage(lang)) {
			this.language = Language.GERMAN;
		} else if (Language.SPANISH.isLanguage(lang)) {
			this.language = Language.SPANISH;
		} else if (Language.FINNISH.isLanguage(lang)) {
			this.language = Language.FINNISH;
		} else if (Language.FRENCH.isLanguage(lang)) {
			this.language = Language.FRENCH;
		} else if (Language.ITALIAN.isLanguage(lang)) {
			this.language = Language.ITALIAN;
		} else if (Language.DUTCH.isLanguage(lang)) {
			this.language = Language.DUTCH;
		} else if (Language.POLISH.isLanguage(lang)) {
			this.language = Language.POLISH;
		} else if (Language.SWEDISH.isLanguage(lang)) {
			this.language = Language.SWEDISH;
		} else if (Language.TURKISH.isLanguage(lang)) {
			this.language = Language.TURKISH;
		} else if (Language.DANISH.isLanguage(lang)) {
			this.language = Language.DANISH;
		} else if (Language.ENGLISH.isLanguage(lang)) {
			this.language = Language.ENGLISH;
		} else if (Language.NORWEGIAN.isLanguage(lang)) {
			this.language = Language.NORWEGIAN;
		} else if (Language.PORTUGUESE.isLanguage(lang)) {
			this.language = Language.PORTUGUESE;
		} else if (Language.GREEK.isLanguage(lang)) {
			this.language = Language.GREEK;
		} else if (Language.RUSSIAN.isLanguage(lang)) {
			this.language = Language.RUSSIAN;
		} else {
			this.language = GetLanguageFromLocale();
		}
		
		// Loading must come before UpdateUI, which reads the new table.
		LoadXml();

		UpdateUI();
		if (shouldSave) {
			SaveLanguageSetting();
		}
		if (LocalizationChanged != null) {
			LocalizationChanged(language);
		}
	}

	private void LoadLanguageSetting() {
		string settingLang = Singleton<UserProperties>.Instance.settings.language;
		// A setting that was never saved uses the locale's code.
		if (settingLang == null)
			settingLang = GetLanguageFromLocale().value;
		// Passing false avoids writing back the value just read.
		SetLanguage(settingLang, false); // We're loading the language from the saved setting.
	}

	private void SaveLanguageSetting() {
		Singleton<UserProperties>.Instance.settings.language = language.value;
		Singleton<UserProperties>.Instance.Save();
	}

	public bool IsLoaded() {
		return m_loaded;
	}

	public void StartLoad() {
		LoadLanguageSetting();
		m_loaded = true;
	}

	public ILoadableSystem[] GetDependencies() {
		// Settings are read from UserProperties, so it must load first.
		return new ILoadableSystem[]{Singleton<UserProperties>.Instance};
	}
}
