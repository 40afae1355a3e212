/*
 * Keeps a red sprite over the ball in UI space and lets the player move the ball's hit point by
 * dragging. A press during Positioning seeds the hit point by raycast and switches the shared game
 * phase to Aiming. Drags during Aiming shift the hit point in screen space, and a release gives
 * drag control back to the camera. The dragging flag and the camera controller's draggingEnabled
 * flag are flipped together, so aim drags and camera rotation do not run at once.
 */
using UnityEngine;

public class AimController : Singelton<AimController> {
	
	public float dragSpeed = 1;
	public float fadeSpeed = 1;
	
	private Camera uiCamera;
	
	public bool dragging { get; private set; }
	
	/// <summary>
	/// Both accessors fetch the SpriteRenderer on every call; the setter also forces the colour to
	/// pure red.
	/// </summary>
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
		uiCamera = Toolkit.FindUICamera();
	}
	
	void Update () {
		if (Singelton<GameController>.Instance.pause) return;

		// Projects the ball to screen space with the main camera, then places the sprite one unit
		// along the UI camera's ray through that point, so it overlays the ball.
		Vector3 screenPos = Camera.main.WorldToScreenPoint(BallController.Instance.transform.position);
		Ray wsPosition = uiCamera.ScreenPointToRay(screenPos);
		transform.position = wsPosition.GetPoint(1f);
		
		if (Singelton<GameController>.Instance.phase == GameController.ShootPhase.Aiming) {
			alpha = Mathf.Clamp01(alpha + fadeSpeed * Time.deltaTime);
		} else {
			alpha = Mathf.Clamp01(alpha - fadeSpeed * Time.deltaTime);
		}
		
		// Restores camera dragging once the button is up while aiming, even when no Released state
		// arrives.
		if (Singelton<GameController>.Instance.phase == GameController.ShootPhase.Aiming && !Input.GetMouseButton(0)) {
			dragging = false;
			DragRotationCameraController.Instance.draggingEnabled = true;
		}
	}
	
	/// <summary>
	/// Does nothing while the camera is being dragged. The phase becomes Aiming even if both
	/// raycasts miss, and hitPoint then keeps its previous value.
	/// </summary>
	void OnStateChange(UIInteractionState state) {
		if (DragRotationCameraController.Instance.dragging) return;

		if (state == UIInteractionState.Pushed && Input.GetMouseButtonDown(0)) {
			if (Singelton<GameController>.Instance.phase == GameController.ShootPhase.Positioning) {
				// A hitPoint of Vector3.zero counts as unset; the short-circuit then skips the
				// first raycast and goes straight to the ball centre.
				if (BallController.Instance.hitPoint == Vector3.zero || !SetHitPoint(GetAimPoint())) {
					Debug.Log("using fallback");
					// if the initial guess is not rendered ball position could get lost
					// in this case we should use the ball as a fallback
					if (!SetHitPoint(GetBallCenter())) {
						Debug.LogWarning("couldn't hit via ball center");
					}
				}
				Singelton<GameController>.Instance.phase = GameController.ShootPhase.Aiming;
			}
			DragRotationCameraController.Instance.draggingEnabled = false;
		}
		
		if (Singelton<GameController>.Instance.phase == GameController.ShootPhase.Aiming && state == UIInteractionState.Released) {
			dragging = false;
			DragRotationCameraController.Instance.draggingEnabled = true;
		}
	}
	
	/// <summary>
	/// The drag is scaled and added to the hit point's current screen position; with dragSpeed 2, a
	/// drag of (3,-1) moves the aim 6 right and 2 down before the raycast.
	/// </summary>
	void OnDrag(Vector2 relativeDrag) {
		if (DragRotationCameraController.Instance.dragging) return;

		if (Singelton<GameController>.Instance.phase == GameController.ShootPhase.Aiming) {
			Vector2 aimPoint = GetAimPoint();
			aimPoint += dragSpeed * relativeDrag;
			if (!SetHitPoint(aimPoint)) {
				Debug.LogWarning("couldn't set hitpoint for: "+aimPoint+" ball center = "+GetBallCenter());
			}
			dragging = true;
			DragRotationCameraController.Instance.draggingEnabled = false;
		}
	}
	
	/// <summary>
	/// Maps the world hit point through the main camera's viewport into UI camera screen
	/// coordinates; depth is dropped by the Vector2 conversion.
	/// </summary>
	private Vector2 GetAimPoint() {
		Vector3 ballPosition = Camera.main.WorldToViewportPoint(BallController.Instance.hitPoint);
		Vector2 aimPoint =  uiCamera.ViewportToScreenPoint(ballPosition);
		return aimPoint;
	}
	
	/// <summary>
	/// Returns a Vector3, but the caller passes it as a Vector2, so depth is discarded there.
	/// </summary>
	private Vector3 GetBallCenter() {
		Vector3 ballPosition = Camera.main.WorldToViewportPoint(BallController.Instance.transform.position);
		Vector3 screenPoint = uiCamera.ViewportToScreenPoint(ballPosition);
		return screenPoint;
	}
	
	/// <summary>
	/// The nullable hit is unwrapped only after the null check; on a miss hitPoint stays unchanged
	/// and false is returned.
	/// </summary>
	private bool SetHitPoint(Vector2 screenPoint) {
		var hitPos = BallController.Instance.GetRaycastHit(screenPoint);
		if (hitPos != null) {
			RaycastHit hit = (RaycastHit)hitPos;
			BallController.Instance.hitPoint = hit.point;
			return true;
		}
		return false;
	}
}
