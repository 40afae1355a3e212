/*
 * Keeps a static stack of shown dialogs. Show moves a dialog to the top and activates it, while
 * Dispose removes and deactivates it, then runs its dismissed callback once. TopDialog drops
 * destroyed entries before returning the newest one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialog : MonoBehaviour {

	private static List<UIDialog> shown = new List<UIDialog> ();

	private Action dismissed;

	public static UIDialog TopDialog {
		get {
			shown.RemoveAll (dialog => dialog == null);
			return shown.Count > 0 ? shown [shown.Count - 1] : null;
		}
	}

	public bool IsShowing {
		get { return this.gameObject.activeSelf; }
	}

	public void Show (Action dismissed = null) {
		this.dismissed = dismissed;
		shown.Remove (this);
		shown.Add (this);
		this.gameObject.SetActive (true);
	}

	public void Dispose () {
		shown.Remove (this);
		this.gameObject.SetActive (false);

		var callback = this.dismissed;
		this.dismissed = null;

		if (callback != null) {
			callback ();
		}
	}
}
