/*
 * Fades in a hint text during shooting phases. Age and alpha reset whenever the ball is inactive
 * or the phase changes. After delay seconds, alpha climbs at speed per second and is clamped to
 * full opacity.
 */
using UnityEngine;

public class ToolTipController : MonoBehaviour {

	public float delay;
	public float speed;

	private float age;
	private float alpha;
	private GameController.ShootPhase lastPhase;
	private bool ballTouched;

	public string text {
		get { return GetComponent<TextMesh> ().text; }
		set { GetComponent<TextMesh> ().text = value; }
	}

	public Color color {
		get { return GetComponent<TextMesh> ().color; }
		set { GetComponent<TextMesh> ().color = value; }
	}

	private void Start () {
		this.age = 0;
	}

	private void Update () {
		this.age += Time.deltaTime;

		if (!Singelton<BallController>.Instance.gameObject.activeSelf || this.lastPhase != Singelton<GameController>.Instance.phase) {
			this.age = 0;
			this.alpha = 0;
			this.text = string.Empty;
		}

		if (this.age > this.delay) {
			this.alpha += this.speed * Time.deltaTime;
		}

		this.color = new Color (1, 1, 1, Mathf.Clamp01 (this.alpha));

		// The touch hint shows only until the first aiming phase. ballTouched is never cleared, so
		// later positioning phases keep the empty text left by the phase-change reset.
		if (Singelton<GameController>.Instance.phase == GameController.ShootPhase.Positioning && !this.ballTouched) {
			this.text = Localize.Text ("TOOLTIP_TOUCH");
		}

		if (Singelton<GameController>.Instance.phase == GameController.ShootPhase.Aiming) {
			this.text = Localize.Text ("TOOLTIP_DRAG");
			this.ballTouched = true;
		}

		this.lastPhase = Singelton<GameController>.Instance.phase;
	}

	/// <summary>
	/// A replay restarts the fade without clearing the text.
	/// </summary>
	private void OnReplay () {
		this.age = 0;
		this.alpha = 0;
	}
}
