/*
 * Rewrites a TextMesh every frame with the game controller's remaining ball count as plain text.
 */
using UnityEngine;

public class BallsTextController : MonoBehaviour {

	public string text {
		get {
			return GetComponent<TextMesh>().text;
		}
		set {
			GetComponent<TextMesh>().text = value;
		}
	}

	void Update () {
		text = string.Empty + Singelton<GameController>.Instance.balls;	
	}
}
