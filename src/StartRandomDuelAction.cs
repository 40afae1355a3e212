/*
 * Starts a duel without a chosen opponent by passing null as the player id.
 */
using UnityEngine;

public class StartRandomDuelAction : UIAction {

	void OnAction() {
		Singelton<SocialController>.Instance.StartDuel (null);		
	}
}
