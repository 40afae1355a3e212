/*
 * Fades a white sprite towards maxAlpha while the game is paused and back to transparent
 * otherwise.
 */
using UnityEngine;

public class DimmingController : MonoBehaviour {

	public float speed = 1;

	[Range(0f,1f)]
	public float maxAlpha = 1;

	public float alpha {
		get {
			return GetComponent<SpriteRenderer>().color.a;
		}
		set {
			GetComponent<SpriteRenderer>().color = new Color(1,1,1, value);
		}
	}
	
	void Start () {
		alpha = 0;
	}
	
	void Update () {
		var targetAlpha = Singelton<GameController>.Instance.pause ? maxAlpha : 0f;
		// The lerp factor has a floor of 0.01, so the fade still moves when speed is zero.
		alpha = Mathf.Lerp(alpha, targetAlpha, Mathf.Max(speed * Time.fixedDeltaTime, 0.01f));
		// The renderer is switched off once alpha drops to 0.01 or lower.
		GetComponent<SpriteRenderer>().enabled = alpha > 0.01f;
	}
}
