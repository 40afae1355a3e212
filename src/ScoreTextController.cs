/*
 * Writes the game controller's current score into the attached text mesh every frame.
 */
using UnityEngine;

public class ScoreTextController : MonoBehaviour {

	public string text {
		get { return GetComponent<TextMesh> ().text; }
		set { GetComponent<TextMesh> ().text = value; }
	}

	private void Update () {
		text = string.Empty + Singelton<GameController>.Instance.score;
	}
}
