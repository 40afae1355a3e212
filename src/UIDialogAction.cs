/*
 * OnAction optionally disposes the showing top dialog, then shows the configured dialog, or
 * disposes it if it is already showing.
 */
using UnityEngine;

public class UIDialogAction : UIAction {
	public UIDialog dialog;
	public bool dismissTopDialog;
	
	void OnAction ()
	{
		if(dismissTopDialog && UIDialog.TopDialog != null && UIDialog.TopDialog.IsShowing) {
			UIDialog.TopDialog.Dispose();
		}
		if(dialog.IsShowing) {
			dialog.Dispose();
		}
		else {
			dialog.Show();
		}
	}
}
