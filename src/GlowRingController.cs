/*
 * Keeps a red ring over the ball's position in UI space, starting only once delay seconds have
 * passed since the object was enabled. During Positioning its alpha follows a sine of the time
 * since the delay, clamped to 0..1; in other phases it fades out.
 */
using UnityEngine;

public class GlowRingController : MonoBehaviour {
	
	public float delay = 0;
	private float age;
	private Camera uiCamera;

	public float pulseSpeed = 1;

	public float alpha {
		get {
			return GetComponent<SpriteRenderer>().color.a;
		}
		set {
			GetComponent<SpriteRenderer>().color = new Color(1,0,0, value);
		}
	}
	
	void Start () {
		alpha = 0;
	}
	
	void OnEnable() {
		age = 0;
	}
	
	void Update () {
		// The UI camera is looked up lazily and retried each frame until found.
		if (uiCamera == null) {
			uiCamera = Toolkit.FindUICamera();
		}
		
		age += Time.deltaTime;
		if (age > delay) {
			Vector3 screenPos = Camera.main.WorldToScreenPoint(BallController.Instance.transform.position);
			Ray wsPosition = uiCamera.ScreenPointToRay(screenPos);
			transform.position = wsPosition.GetPoint(1f);
			
			if (Singelton<GameController>.Instance.phase == GameController.ShootPhase.Positioning) {
				// With pulseSpeed 2, alpha reaches 1 once the sine passes 0.5. It stays at 0
				// through each negative half-wave of about 3.14 seconds.
				alpha = Mathf.Clamp01(pulseSpeed * Mathf.Sin(age - delay));
			} else {
				alpha = Mathf.Clamp01(alpha - pulseSpeed * Time.deltaTime);
			}
			
		}
		
			
	}
}
