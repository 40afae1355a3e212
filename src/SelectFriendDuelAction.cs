/*
 * Opens the friends dialog in duel-selection mode. When the dialog closes, a duel starts with the
 * chosen player; an empty selection starts nothing.
 */
using UnityEngine;

public class SelectFriendDuelAction : UIAction {

	public FriendsListController friendsListController;

	void OnAction() {
		friendsListController.selectForDuel = true;
		friendsListController.Dialog.Show (delegate {
			string selectedPlayerId = friendsListController.selectedPlayerId;
			Debug.Log ("selected " + selectedPlayerId);
			if (!string.IsNullOrEmpty (selectedPlayerId)) {
				Singelton<SocialController>.Instance.StartDuel (selectedPlayerId);
			}
		});
	}
}
