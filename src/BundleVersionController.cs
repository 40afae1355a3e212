/*
 * Sets its TextMesh once at start to the bundle version wrapped in the configured prefix and
 * postfix.
 */
using UnityEngine;

public class BundleVersionController : MonoBehaviour {

	public string prefix;
	public string postfix;
	
	public string versionText {
		get {
			return GetComponent<TextMesh>().text;
		}
		set {
			GetComponent<TextMesh>().text = value;
		}
	}
	
	void Start () {
		versionText = prefix+BundleInfo.version+postfix;
	}

}
