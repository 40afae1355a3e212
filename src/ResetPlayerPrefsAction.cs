/*
 * Asks for confirmation. On "Yes" it deletes all PlayerPrefs and reloads the current scene so the
 * screen shows the cleared progress.
 */
using UnityEngine;
using System;

public class ResetPlayerPrefsAction :  UIAction {

	void OnAction() {
		Helper.ShowAlert ("Delete Progress", "Do you want to delete all game progress?", "Yes", "No", delegate(string button) {
			if (button == "Yes") {
				PlayerPrefs.DeleteAll();
				Application.LoadLevel(Application.loadedLevel);
			}
		});
	}
}
