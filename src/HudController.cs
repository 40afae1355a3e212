/*
 * Records the last shot result from OnMiss and OnHit. On reset it hides r and shows the replay
 * button unless the last shot hit.
 */
using UnityEngine;

public class HudController : Singelton<HudController> {

	public GameObject r;
	public UIButton replayButton;
	public UIButton pauseButton;
	public UIDialog scoreDialog;

	private BallController.ShootResult lastResult;

	public void EnableReplayButton (bool enable) {
		if (replayButton != null) {
			replayButton.gameObject.SetActive (enable);
		}
	}

	private void OnReset () {
		if (r != null) {
			r.SetActive (false);
		}

		this.EnableReplayButton (this.lastResult != BallController.ShootResult.Hit);
		// Cleared so that a later reset with no new shot shows the replay button.
		this.lastResult = BallController.ShootResult.Undetermined;
	}

	private void OnMiss () {
		this.lastResult = BallController.ShootResult.Miss;
	}

	private void OnHit () {
		this.lastResult = BallController.ShootResult.Hit;
	}
}
