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
	void Start() {
		Localize.LanguageSwitchEvent += delegate(SystemLanguage language) 	{
			ApplyLocalizedText();
		};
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
