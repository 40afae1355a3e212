/*
 * The button is enabled only once the current game has at least one best star. It loads the next
 * scene by build index, or the main menu after the last scene.
 */
using UnityEngine;

public class NextLevelAction : UIAction {

	void Update() {
		UIComponent.Enabled = Singelton<GameController>.Instance.GetBestStars() > 0;
	}

	void OnAction() {
		bool lastLevel = Application.loadedLevel == Application.levelCount - 1;
		if (lastLevel) {
			Application.LoadLevel(Constants.LEVEL_MAIN_MENU);
		} else {
			Application.LoadLevel(Application.loadedLevel + 1);
		}

	}
}
