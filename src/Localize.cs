/*
 * Serves translated strings from a semicolon-separated table loaded from a text asset. The first
 * row names language codes in the columns after the key column, and each row with the same number
 * of columns becomes one key with one text per language. allLocalizedData holds every language.
 * RebuildActiveDatabase copies one language into activeLocalizedData and raises
 * LanguageSwitchEvent. The resource named "localize" is loaded the first time Text or the Language
 * getter is used. The language is the one that was set, or else the detected system language if it
 * is supported, or else the default language.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class Localize
{
	public enum TextOptions {normal, lowercase, uppercase, capitalize};

	[Serializable]
	private struct LocalizedString
	{
		public SystemLanguage language;
		public string text;
	}
	
	private static Dictionary<string, SystemLanguage> languageShortCodes = new Dictionary<string, SystemLanguage>();
	
	private static string DEFAULT_FILE = "localize";
	
	private static Dictionary<string, List<LocalizedString>> allLocalizedData = null;
	private static Dictionary<string, LocalizedString> activeLocalizedData = new Dictionary<string, LocalizedString>();
	
	private static HashSet<string> warnings = new HashSet<string>();
	
	private static HashSet<SystemLanguage> supportedLanguages = new HashSet<SystemLanguage>();
	private static SystemLanguage defaultLanguage = SystemLanguage.Unknown;
	private static SystemLanguage language = SystemLanguage.Unknown;

	static Localize()
	{// those languages are supported by default:
		// A code that is added twice makes Dictionary.Add throw.
		AddLanguageCode("en", SystemLanguage.English);
		AddLanguageCode("de", SystemLanguage.German);
		AddLanguageCode("es", SystemLanguage.Spanish);
		AddLanguageCode("fr", SystemLanguage.French);
		AddLanguageCode("it", SystemLanguage.Italian);
	}

	public static event Action<SystemLanguage> LanguageSwitchEvent;

	public static void AddLanguageCode(string code, SystemLanguage language)
	{
		if (string.IsNullOrEmpty(code))
		{
			throw new ArgumentException("code must be set");
		}
		if (language == SystemLanguage.Unknown)
		{
			throw new ArgumentException("language must not be unknown");
		}

		languageShortCodes.Add(code, language);
	}
	
	private static void LoadDefaultFile()
	{
		if (allLocalizedData == null)
		{
			allLocalizedData = new Dictionary<string, List<LocalizedString>>();
		}
		
		TextAsset csv = Resources.Load(DEFAULT_FILE) as TextAsset;
		if (csv != null)
		{
			Debug.Log("loading " + DEFAULT_FILE + ".csv ...");
			Load(csv);
		}
		else
		{
			Debug.LogWarning(DEFAULT_FILE + ".csv not found");
		}
	}
	
	public static void Load(TextAsset csv)
	{
		if (allLocalizedData == null)
		{
			allLocalizedData = new Dictionary<string, List<LocalizedString>>();
		}
		
		// Splitting on both line-break characters and dropping empty entries handles both
		// line-ending styles and skips blank lines.
		string[] lines = csv.text.Split(new Char[] {'\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);
		if (lines.Length == 0)
		{
			throw new InvalidOperationException("no lines read");
		}
		
		string[] languages = lines[0].Split(new Char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
		int columnCount = languages.Length;
		
		// The first header cell labels the key column and is skipped. An unknown code stops the
		// load with an exception, after the codes before it have already been added to the
		// supported set.
		for (int i = 1; i < languages.Length; i++)
		{
			string languageCode = languages[i];
			SystemLanguage lang = GetLanguage(languageCode);
			if (lang != SystemLanguage.Unknown)
			{
				// The first language that is recognized becomes the default, but only if no
				// default was set before.
				if (defaultLanguage == SystemLanguage.Unknown)
				{
					defaultLanguage = lang;
				}
				supportedLanguages.Add(lang);
			}
			else
			{
				throw new InvalidOperationException("language code not supported: " + languageCode);
			}
		}

		foreach (string line in lines)
		{
			string[] columns = line.Split(new Char[] {';'});
			// Rows with a different number of columns, for example text that contains a semicolon,
			// are skipped without a warning. The header row passes this check too, so its first
			// cell becomes a key.
			if (columns.Length == columnCount)
			{
				string key = columns[0];
				List<LocalizedString> localizedStrings = new List<LocalizedString>();

				// A key that appears twice, in one file or across calls to Load, makes
				// Dictionary.Add throw.
				allLocalizedData.Add(key, localizedStrings);
				
				for (int i = 1; i < columns.Length; i++)
				{
					LocalizedString localizedString;
					localizedString.language = GetLanguage(languages[i]);
					localizedString.text = columns[i].Trim();
					localizedStrings.Add(localizedString);
				}
			}
		}
		
		RebuildActiveDatabase();
	}

	public static SystemLanguage DefaultLanguage
	{
		get { return defaultLanguage; }
		set 
		{ 
			// Unknown is ignored. The rebuild only changes the output when no language has been
			// chosen, because detection falls back to this default.
			if (defaultLanguage != value && value != SystemLanguage.Unknown)
			{
				defaultLanguage = value; 
				RebuildActiveDatabase();
			}
		}
	}
	
	public static SystemLanguage Language
	{
		get
		{
			// just-in-time load (on first cast):
			if (allLocalizedData == null)
			{
				LoadDefaultFile();
			}
			return language; 
		}
		set 
		{ 
			// Before the first load, the value is only stored, because the rebuild returns early;
			// setting Unknown makes the rebuild detect a language again.
			if (language != value)
			{
				language = value; 
				RebuildActiveDatabase();
			}
		}
	}
	
	public static string LanguageCode 
	{
		// Gives null, and logs a warning, when no code was registered for the language.
		get { return GetLanguageCode(Language); }
		// An unknown code logs a warning and sets Unknown, which starts detection again.
		set { Language = GetLanguage(value); }
	}

	/// <summary>
	/// Only the first character is upper-cased and the rest is kept as it is; null or empty input
	/// is returned unchanged.
	/// </summary>
	public static string ToUpperFirst(this string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return str;
		}
		char[] array = str.ToCharArray();
		// Handle the first letter in the string.
		array[0] = char.ToUpper(array[0]);
		return new string(array);		
	}

	private static string ApplyTextOptions(string text, TextOptions options)
	{
		switch (options)
		{
			case TextOptions.normal: 
				return text;
			case TextOptions.lowercase:
				return text.ToLower();
			case TextOptions.uppercase:
				return text.ToUpper();
			case TextOptions.capitalize: 
				return text.ToUpperFirst();
			default:
				Debug.LogWarning("unsupported text option");
				return text;
		}		
	}
	
	private static string ApplyTextParams(string text, params string[] values)
	{
		for (int i = 0; i < values.Length; i++)
		{
			// Placeholders are $0, $1 and so on by position, so "Hi $0" with "Ann" becomes "Hi
			// Ann".
			text = text.Replace("$" + i, values[i]);
		}
		return text;
	}
	
	public static string Text(string key, params string[] values)
	{
		return Text(key, TextOptions.normal, values);
	}
	
	public static string Text(string key, TextOptions options = TextOptions.normal, params string[] values)
	{
		// just-in-time load (on first cast):
		if (allLocalizedData == null)
		{
			LoadDefaultFile();
		}

		if (!string.IsNullOrEmpty(key))
		{
			if (activeLocalizedData.ContainsKey(key))
			{
				string text = activeLocalizedData[key].text;
				// Parameters are filled in before the case options run, so an uppercase option
				// also changes the inserted values.
				text = ApplyTextParams(text, values);
				text = ApplyTextOptions(text, options);
				return text;
			}
			else if (!warnings.Contains(key))
			{
				warnings.Add(key);
				// Each missing key is warned about only once.
				Debug.LogWarning("localized text not found: key = " + key + ", language =  " + language);
			}
		}
		// A null, empty or missing key is returned as it stands, so the interface shows the key
		// itself.
		return key;
	}
	
	private static void RebuildActiveDatabase()
	{
		// before the first lookup there is nothing to rebuild: loading applies the language set
		if (allLocalizedData == null)
		{
			return;
		}

		if (language == SystemLanguage.Unknown)
		{
			// Detection can still give Unknown when no language was loaded; the active table is
			// then left untouched.
			language = DetectLanguage();
		}
		
		if (language != SystemLanguage.Unknown)
		{
			activeLocalizedData.Clear();
			foreach (KeyValuePair<string, List<LocalizedString>> kv in allLocalizedData)
			{
				foreach (LocalizedString value in kv.Value)
				{
					if (value.language == language)
					{
						activeLocalizedData.Add(kv.Key, value);
						// Only the first entry for the language is taken for each key; keys with
						// no entry in that language are missing, so Text returns the key for them.
						break;
					}
				}
			}
			
			// The event fires on every rebuild, the first load included, and not only when the
			// language actually changes.
			OnLanguageSwitch();
		}
		else
		{
			Debug.LogWarning("no active language");
		}
	}
	
	private static void OnLanguageSwitch()
	{
		if (LanguageSwitchEvent != null && language != SystemLanguage.Unknown)
		{
			LanguageSwitchEvent(language);
		}
	}
	
	private static SystemLanguage DetectLanguage()
	{
		// The system language is used only if a loaded table listed it; the warning for an
		// unsupported language is shown once for each language.
		if (supportedLanguages.Contains(Application.systemLanguage))
		{
			Debug.Log("detected language: " + Application.systemLanguage);
			return Application.systemLanguage;
		}
		else if (!warnings.Contains(Application.systemLanguage.ToString()))
		{
			warnings.Add(Application.systemLanguage.ToString());
			Debug.LogWarning("language not supported: " + Application.systemLanguage);
		}
		return defaultLanguage;
	}

	private static string GetLanguageCode(SystemLanguage language)
	{
		// This is a reverse lookup: if two codes map to the same language, the first one
		// enumerated is returned.
		foreach (var kv in languageShortCodes)
		{
			if (kv.Value == language)
			{
				return kv.Key;
			}
		}

		Debug.LogWarning("language not supported: " + language + " --> use AddLanguageCode() first");
		return null;
	}
	
	private static SystemLanguage GetLanguage(string languageCode)
	{
		// Trimming lets header cells that have spaces around them still match their code.
		languageCode = languageCode.Trim();

		if (languageShortCodes.ContainsKey(languageCode))
		{
			return languageShortCodes[languageCode];
		}
		
		Debug.LogWarning("language code not supported: " + languageCode + " --> use AddLanguageCode() first");
		return SystemLanguage.Unknown;
	}

}
