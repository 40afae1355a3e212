/*
 * Plays the winner or loser jingle once when enabled, depending on whether any stars were earned.
 * Each frame it shows one, two or three star sprites to match the star count.
 */
using UnityEngine;

public class StarsController : MonoBehaviour {

	public SpriteRenderer firstStar;
	public SpriteRenderer secondStar;
	public SpriteRenderer thirdStar;

	private void OnEnable () {
		if (Singelton<GameController>.Instance.GetStars () > 0) {
			Singelton<AudioController>.Instance.PlayWinnerJingle ();
		} else {
			Singelton<AudioController>.Instance.PlayLooserJingle ();
		}
	}

	private void Update () {
		var stars = Singelton<GameController>.Instance.GetStars ();

		firstStar.gameObject.SetActive (stars >= 1);
		secondStar.gameObject.SetActive (stars >= 2);
		thirdStar.gameObject.SetActive (stars >= 3);
	}
}
