/*
 * Shows prefix, the localized text for localizedKey, and postfix. Update reapplies only when the
 * key changes, which includes the first frame for any non-null key, since the stored key starts
 * null. The stored handler reapplies on language switches and is kept so that the same delegate
 * can be removed on destroy.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UILocalizedText : MonoBehaviour {
	public string localizedKey;
	string lastLocalizedKey;
	public Localize.TextOptions options;
	public string prefix;
	public string postfix;
	
	public TextMesh textMesh {
		get {
			return GetComponent<TextMesh>();
		}
	}
	System.Action<SystemLanguage> languageSwitchHandler;
	void Start() {
		languageSwitchHandler = delegate(SystemLanguage language) 	{
			ApplyLocalizedText();
		};
		Localize.LanguageSwitchEvent += languageSwitchHandler;
	}

	void OnDestroy() {
		Localize.LanguageSwitchEvent -= languageSwitchHandler;
	}
	
	void Update() {
		if(lastLocalizedKey != localizedKey) {
			lastLocalizedKey = localizedKey;
			ApplyLocalizedText();
		}
	}
	
	private void ApplyLocalizedText() {
		textMesh.text = prefix + Localize.Text(localizedKey,options)+ postfix;
	}
}
