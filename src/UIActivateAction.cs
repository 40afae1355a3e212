/*
 * For each entry in switchConfigs, OnAction activates, deactivates or flips its GameObject; a flip
 * reads activeSelf, so a parent's state is not considered.
 */
using UnityEngine;

public class UIActivateAction : UIAction {
	public enum Switch {
		enable,
		disable,
		toggle
	}
	
	[System.Serializable] public struct SwitchConfig {
		public GameObject gameObject;
		public Switch mode;
	}
	public SwitchConfig[] switchConfigs;
	
	void OnAction() {
		foreach(var config in switchConfigs) {
			if(config.mode == Switch.enable) config.gameObject.SetActive(true);
			if(config.mode == Switch.disable) config.gameObject.SetActive(false);
			if(config.mode == Switch.toggle) config.gameObject.SetActive(!config.gameObject.activeSelf);
		}
	}
}
