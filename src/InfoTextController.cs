/*
 * Types out the level title, then blinks it, then clears it, all timed by age. OnHit restarts the
 * same sequence with the goal text.
 */
using UnityEngine;

public class InfoTextController : MonoBehaviour {

	public string targetText { get; private set; }
	public float age { get; private set; }

	public string text {
		get { return GetComponent<TextMesh> ().text; }
		set { GetComponent<TextMesh> ().text = value; }
	}

	private void Start () {
		this.targetText = Singelton<GameController>.Instance.GetCurrentLevelTitle ();

		// Titles that do not start with Level are not shown.
		if (!this.targetText.StartsWith ("Level")) {
			this.targetText = string.Empty;
		}
	}

	private void Update () {
		this.age += Time.deltaTime;

		if (!string.IsNullOrEmpty (this.targetText)) {
			if (this.age < 3) {
				var percentagePropagationSpeed = 2;
				var percentage = Mathf.Clamp01 (this.age / percentagePropagationSpeed);
				// Example: a 10-character title at age 1 shows 5 characters and is complete by age
				// 2.
				var quantity = this.targetText.Length * percentage;
				this.text = this.targetText.Substring (0, (int) quantity);
			} else if (this.age < 7) {
				var blinkSpeed = 4;
				// At 4 steps per second the text toggles every quarter second until age 7.
				var show = ((int) (this.age * blinkSpeed) % 2) == 0;
			
				this.text = show ? string.Empty : this.targetText;
			} else {
				this.targetText = string.Empty;
			}
		} else {
			this.text = string.Empty;
		}
	}

	private void OnHit () {
		print ("GOAL!");
		this.targetText = Localize.Text ("GOAL_SPACED");
		this.age = 0;
	}
}
