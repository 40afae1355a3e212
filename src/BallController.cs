/*
 * Simulates the ball for one kick. Shoot builds the launch direction and spin from the aimed hit
 * point on the ball, the force and the camera's horizontal facing. It applies them after the next
 * physics step. FixedUpdate then bends the flight with a force from the cross product of velocity
 * and spin. Trigger tags settle the shot's result once per shot, and collisions feed the replay
 * recording. Reset restores the pose captured in Start.
 */
using UnityEngine;
using System.Collections;

public class BallController : Singelton<BallController> {

	public enum ShootResult { Undetermined, Hit, Miss };

	public AudioClip kickClip;
	public ParticleSystem dust;

	public Sprite redHitCross;
	public Sprite whiteHitCross;
	public Sprite redHitCircle;

	public Sprite forceBarEmpty;
	public Sprite forceBarFull;
	public Sprite forceBarMark;

	public Sprite shootButtonDefault;
	public Sprite shootButtonPressed;

	public float force {get; set;}
	public float lastForce {get; private set;}
	public Vector3 hitPoint {get; set;}
	public Vector3 lastHitPoint {get; private set;}
	public ShootResult result {get; set;}
	public bool bounced {get; set;}
	public Vector3 resetBallPosition {get; set;}
	public Vector3 resetBallEulerAngles {get; set;}

	public RecordingController recording {
		get { return GetComponent<RecordingController>(); }
	}

	/// <summary>
	/// Returns a hit only when the ray's first collider has a rigidbody and a BallController; any
	/// other case returns null.
	/// </summary>
	public RaycastHit? GetRaycastHit(Vector2 screenPoint) {
		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay (screenPoint);
		if (Physics.Raycast(ray, out hit) 
					&& hit.rigidbody != null 
					&& hit.collider.gameObject.GetComponent<BallController>() != null) {
					return hit;
				}
		return null;
	}

	void Start() {
		// Captures the starting pose once, so every Reset returns the ball to where the scene
		// placed it.
		resetBallPosition = transform.position;
		resetBallEulerAngles = transform.eulerAngles;
	}

	public void Reset() {
		recording.StopRecoring();

		bounced = false;

		result = ShootResult.Undetermined;
		transform.position = resetBallPosition;
		transform.eulerAngles = resetBallEulerAngles;
		// Velocities are zeroed so the next kick starts from rest.
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		
		SmoothFollow.Instance.target = transform;
	}

	void OnReset() {
		Reset ();
	}

	public IEnumerator Shoot() {
		recording.StartRecoring ();
		Singelton<AudioController>.Instance.PlayCheereTension();

		Singelton<GameController>.Instance.phase = GameController.ShootPhase.Following;
		Singelton<GameController>.Instance.resetCameraPosition = Camera.main.transform.position;

		// The inputs are copied so they stay available after force and hitPoint change for the
		// next shot.
		lastForce = force;
		lastHitPoint = hitPoint;
		Vector3 horizontalForward = Camera.main.transform.GetHorizontalForward ();
		// Points from the hit point through the ball centre. Striking below the centre gives a
		// positive y, which lifts the shot.
		Vector3 shotHitDirection = (transform.position - hitPoint).normalized;

		Vector3 horizontalShotHitDirection = new Vector3 (shotHitDirection.x, 0, shotHitDirection.z);
		Vector3 shotHeight = new Vector3 (0, shotHitDirection.y + BallConfig.shotHeightOffset, 0);
		// Blends three parts, each weighted by BallConfig: the horizontal strike direction, the
		// raised vertical part and the camera's forward direction. The sum is normalised.
		Vector3 shotDirection = (BallConfig.horizontalShotDirectionInfluence * horizontalShotHitDirection + BallConfig.shotHeightInfluence * shotHeight + BallConfig.cameraInfluence * horizontalForward).normalized;
		
		// Turning the dust object off and then on restarts its effect on every kick.
		dust.gameObject.SetActive(false);
		dust.gameObject.SetActive(true);

		// Kick loudness scales with force. At half of maxForce the volume scale is 0.5.
		Toolkit.PlayOneShot(kickClip, audio, volumeScale: force / BallConfig.maxForce);

		// The sign of the cross product's y tells on which side of the camera's forward the strike
		// direction lies. The angle is then converted to radians.
		float sign = Mathf.Sign(Vector3.Cross (horizontalForward, horizontalShotHitDirection).y);
		float horizontalAngle = sign * Vector3.Angle (horizontalForward, horizontalShotHitDirection) * Mathf.Deg2Rad;

		float sideSpin = -horizontalAngle  * force * BallConfig.horizontalTorqueAmount;
		float topSpin = shotHitDirection.y * force * BallConfig.verticalTorqueAmount;

		// Waits for a physics step, so force and torque are applied inside the fixed-update cycle.
		yield return new WaitForFixedUpdate ();

		rigidbody.AddForce (shotDirection * force);

		rigidbody.AddTorque (Vector3.right * topSpin);
		rigidbody.AddTorque (Vector3.up * sideSpin);
	}

	/// <summary>
	/// A Bounce-tagged collision sets bounced and records a frame. Other collisions record a frame
	/// only until the first bounce.
	/// </summary>
	void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.tag == "Bounce") {
			bounced = true;
			recording.RecordNextFrame();
		}
		if (!bounced) {
			recording.RecordNextFrame ();
		}
	}

	void FixedUpdate() {
		// The spin force is skipped at speeds of 1 or lower.
		if (rigidbody.velocity.magnitude > 1) {
			rigidbody.AddForce (BallConfig.spinInfluence * Vector3.Cross(rigidbody.velocity, rigidbody.angularVelocity));
		}
	}

	void OnTriggerEnter(Collider other) {
		// Only the first deciding trigger counts. Later triggers are ignored until Reset sets the
		// result back to Undetermined.
		if (result == ShootResult.Undetermined) {
			if (other.gameObject.tag == "Hit") {
				print ("HIT !!!!");
				Singelton<GameController>.Instance.score++;
				result = ShootResult.Hit;
				Singelton<AudioController>.Instance.PlayCheereHit();
				Toolkit.BroadcastAll("OnHit", null);
			} else if (other.gameObject.tag == "Miss") {
				print ("MISS !!!!");
				result = ShootResult.Miss;
				Singelton<AudioController>.Instance.PlayCheereMiss();
				Toolkit.BroadcastAll("OnMiss", null);
			} else if (other.gameObject.tag == "Bounce" && bounced) {
				print ("BOUNCE !!!!");
				result = ShootResult.Miss;
				Singelton<AudioController>.Instance.PlayCheereMiss();
				Toolkit.BroadcastAll("OnMiss", null);
			}
		}
	}
}
