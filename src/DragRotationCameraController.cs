/*
 * Orbits the camera around a target about the vertical axis while the pointer drags. The angle
 * comes from the screen-space vectors that run from the target to the previous and current pointer
 * positions. A drag begins only after a press and then movement of more than 0.1 degrees. The
 * horizontal offset from the start position is then pulled back within dragRange. Reset animates
 * the camera back toward the start offset.
 */
using UnityEngine;
using System.Collections;

public class DragRotationCameraController : MonoBehaviour {

	public Transform target;
	public float dragRange = 1f;
	public bool draggingEnabled;

	private Vector2 screenPoint;
	private Vector2 lastScreenPoint;
	private bool readyForDragging;

	public bool dragging {get; private set;}

	private Vector3 startPoint;

	Vector3 targetWorldPoint {
		get { 
			// With no target, the pivot is a point one unit in front of the camera.
			return target != null ? target.position : transform.position + transform.forward;
		}
	}

	Vector2 targetScreenPoint{
		get{
			return Camera.main.WorldToScreenPoint (targetWorldPoint);
		}
	}

	float deltaX {
		get{
			// The horizontal offset from the start position is used as the measure of how far the
			// camera has orbited.
			return startPoint.x - transform.localPosition.x;
		}
	}

	public static DragRotationCameraController Instance {
		get {
			return Camera.main.GetComponent<DragRotationCameraController>();
		}
	}

	void Start()
	{
		if (gameObject.GetComponent<Camera>() == null)
		{
			Debug.LogWarning(this + " is not attached to a camera");
		}
		startPoint = transform.localPosition;
		print ("start = " + startPoint);
	}

	public void Reset() {
		dragging = false;
		StartCoroutine (_Reset ());
	}

	IEnumerator _Reset() {
		float EPSILON = 0.01f;
		float SPEED = 0.9f;

		// Each frame rotates by an amount proportional to the remaining offset until it is within
		// 0.01. Then it sets the world x to 0.
		while (Mathf.Abs (deltaX) > EPSILON) {
			dragging = false;
			readyForDragging = false;
			transform.RotateAround(targetWorldPoint, Vector3.up, -deltaX * SPEED);
			yield return 0;
		}
		transform.position = new Vector3(0f, transform.position.y, transform.position.z);
		Debug.Log ("reset camera vector = " + transform.position);
	}
	
	void Update()
	{
		if (Input.GetMouseButtonDown (0) && !dragging) {
			readyForDragging = true;
			screenPoint = Input.mousePosition;
			lastScreenPoint = screenPoint;
		}

		if (Input.GetMouseButtonUp (0)) {
			dragging = false;
			readyForDragging = false;
		}

		if (draggingEnabled) {
			lastScreenPoint = screenPoint;
			screenPoint = Input.mousePosition;

			Vector2 v1 = lastScreenPoint - targetScreenPoint;
			Vector2 v2 = screenPoint - targetScreenPoint;
		
			// The sign of the cross product's z gives the direction of the pointer's sweep around
			// the target, which becomes the sign of the rotation.
			float sign = Mathf.Sign(Vector3.Cross(v1, v2).z);
			float angle = sign * Vector3.Angle(v1, v2);

			if (readyForDragging && Mathf.Abs (angle) > 0.1f) {
					dragging = true;
			}

		  	if (dragging) {
				transform.RotateAround (targetWorldPoint, Vector3.up, angle);

				// Pulls back in steps of 5% of the current offset, for at most 200 iterations, and
				// stops as soon as the offset is within range.
				if(dragRange > 0f && Mathf.Abs (deltaX) > dragRange) {
					for(int i= 0; i < 200; i++) {
						if (Mathf.Abs (deltaX) > dragRange) {
							transform.RotateAround (targetWorldPoint, Vector3.up, -deltaX * 0.05f);
						}
						if (Mathf.Abs (deltaX) <= dragRange) {
							break;
						}
					}
				}
			}
		} else {
			// While dragging is disabled, any drag in progress is cancelled, so re-enabling needs
			// a fresh press.
			dragging = false;
			readyForDragging = false;
		}
	}
}
