/*
 * When triggered, fires the named trigger on the nearest Animator on this object or one of its
 * parents.
 */
using UnityEngine;

public class NavigationAction : UIAction {

	public string trigger;

	void OnAction() {
		Animator animator = GetComponentInParent<Animator> ();
		animator.SetTrigger (trigger);
	}
}
