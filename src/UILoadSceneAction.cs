/*
 * OnAction loads the named scene, or reloads the current level when the name is null or empty.
 */
using UnityEngine;

public class UILoadSceneAction : UIAction {
	public string scene;
	void OnAction() {
		if(string.IsNullOrEmpty(scene)) {
			Application.LoadLevel(Application.loadedLevel);
		}
		else {
			Application.LoadLevel(scene);
		}
	}
}
