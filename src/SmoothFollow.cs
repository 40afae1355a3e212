/*
 * Moves the camera to follow a target. It looks at the target position plus an offset, optionally
 * with the target's height dropped to 0. It eases the camera's horizontal distance toward
 * targetDistance and its local height toward targetHeight. A zero for either setting is replaced
 * in Start by the camera's initial distance or height.
 */
using UnityEngine;

public class SmoothFollow : MonoBehaviour {

	public Transform target;
	public bool lookAtTarget = true;

	public bool keepDistance;
	public float followSpeed;

	public bool keepHeight;
	public bool ignoreTargetHeight;

	public float targetDistance;
	public float targetHeight;

	public Vector3 targetOffset = Vector3.zero;

	public static SmoothFollow Instance {
		get {
			return Camera.main.GetComponent<SmoothFollow>();
		}
	}

	void Start(){
		// Zero is treated as unset, so the starting distance becomes the distance to keep.
		if (targetDistance == 0) {
			targetDistance = GetDistanceToTarget();
		}
		
		if (targetHeight == 0) {
			targetHeight = transform.localPosition.y;
		}

	}

	public Vector3 GetTargetPosition() {
		Vector3 targetPosition = target.position;

		if (ignoreTargetHeight) {
			targetPosition.y = 0f;
		}

		targetPosition += targetOffset;
		return targetPosition;
	}

	public Vector3 GetTargetVector() {
		return GetTargetPosition() - transform.position;
	}

	public Vector3 GetHorizontalTargetVectorNormalized() {
		Vector3 horizonalTargetVector = GetTargetVector ();
		horizonalTargetVector.y = 0f;
		return horizonalTargetVector.normalized;
	}

	public float GetDistanceToTarget()
	{
		return GetTargetVector().magnitude;
	}

	void Update() 
	{
		// Without a target, every frame logs an error and skips all movement.
		if (target == null) {
			Debug.LogError("missing target");
			return;
		}

		Vector3 targetPosition = GetTargetPosition();

		if (lookAtTarget) {
			transform.LookAt(targetPosition);
		}

		if (keepDistance) {
			float distanceToTarget = GetDistanceToTarget();
			// This gives the fraction of the current distance to close. With a target of 10 and a
			// distance of 12, it is 1 - 10/12 ≈ 0.17, so the camera moves toward the target. When
			// the camera is too close the fraction is negative and it moves away. The measured
			// distance includes height, but the move is horizontal only.
			float newDistance = 1f - targetDistance / distanceToTarget;

			Vector3 position = transform.position;
			Vector3 newPosition = position + GetHorizontalTargetVectorNormalized() * newDistance;

			// The step is then eased by followSpeed × deltaTime, so a followSpeed of 0 leaves the
			// camera still.
			transform.position = Vector3.Lerp(position, newPosition, followSpeed * Time.deltaTime);
		}
		
		if (keepHeight) {
			float height = transform.localPosition.y;

			Vector3 position = transform.localPosition;
			position.y = Mathf.Lerp(height, targetHeight, followSpeed * Time.deltaTime);
			
			transform.localPosition = position;
		}
	}
}
