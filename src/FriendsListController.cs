/*
 * Shows the player's friends as an immediate-mode window whenever its UIDialog is active, with one
 * button per friend. In duel-selection mode, a click stores that friend's id in selectedPlayerId
 * and closes the dialog. The id is cleared each time the object is enabled, so a caller reads it
 * after the dialog closes.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof (UIDialog))]
public class FriendsListController : MonoBehaviour {

	public bool selectForDuel;

	private Rect rect;

	public string selectedPlayerId { get; private set; }

	public UIDialog Dialog {
		get { return this.GetComponent<UIDialog> (); }
	}

	private List<string> friends {
		get {
			var player = Singelton<SocialController>.Instance.player;
			return player != null ? player.friends : new List<string> ();
		}
	}

	private void OnEnable () {
		this.selectedPlayerId = null;
	}

	private void OnGUI () {
		if (this.Dialog.IsShowing) {
			float width = 220;
			// The window grows by 35 pixels per friend: three friends give 30 + 105 = 135.
			float height = 30 + 35 * this.friends.Count;
			this.rect = new Rect (GUI.Width / 2 - width / 2, GUI.Height / 2 - height / 2, width, height);
			UnityEngine.GUI.Window (1, this.rect, this.ListWindow, Localize.Text ("FRIENDS"));
		}
	}

	private void ListWindow (int windowId) {
		int yOffset = 20;

		foreach (var friendId in this.friends.ToArray ()) {
			var friend = Singelton<SocialController>.Instance.GetPlayer (friendId);
			string friendName;

			if (friend != null) {
				friendName = friend.name != null ? friend.name : Localize.Text ("GUEST");
			} else {
				friendName = Localize.Text ("UNKNOWN");
			}

			// A click selects only when selectForDuel is set; otherwise the list is just shown.
			if (UnityEngine.GUI.Button (new Rect (10, yOffset, this.rect.width - 20, 30), friendName) && this.selectForDuel) {
				this.selectedPlayerId = friendId;
				this.Dialog.Dispose ();
				break;
			}
			yOffset += 35;
		}
	}
}
