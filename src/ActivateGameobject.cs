/*
 * Shows or hides three assigned objects through SetActive, with one parameterless enable and one
 * disable method per object, so each can be wired to a callback that takes no arguments.
 */
using UnityEngine;

public class ActivateGameobject : MonoBehaviour {
	public GameObject gameObject1;
	public GameObject gameObject2;
	public GameObject gameObject3;

	public void Enable1() {
		gameObject1.SetActive(true);
	}
	
	public void Disable1() {
		gameObject1.SetActive(false);
	}
	
	public void Enable2() {
		gameObject2.SetActive(true);
	}
	
	public void Disable2() {
		gameObject2.SetActive(false);
	}
	
	public void Enable3() {
		gameObject3.SetActive(true);
	}
	
	public void Disable3() {
		gameObject3.SetActive(false);
	}

	
}
