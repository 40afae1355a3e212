/*
 * OnAction sends the configured broadcast name and parameter through Toolkit.BroadcastAll.
 */
using UnityEngine;

public class UIBroadcastAction : UIAction {
	public string broadcast;
	public object parameter;

	void OnAction ()
	{
		Toolkit.BroadcastAll(broadcast,parameter);
	}
	
}
