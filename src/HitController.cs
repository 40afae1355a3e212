/*
 * Plays a hit sound on collision with one of the listed objects, with the volume taken from the
 * masked impact speed.
 */
using UnityEngine;

public class HitController : MonoBehaviour {
	
	public AudioClip hitClip;
	public float minVolume;
	public float hitFullForceVolume = 10;
	public float maxVolume = 1;
	public GameObject[] allowedCollider;
	public Vector3 forceMask = new Vector3(1,1,1);
	
	void OnCollisionEnter(Collision collision) {
		if (allowedCollider.Contains(collision.collider.gameObject)) {
			var forceVector = Vector3.Scale(collision.relativeVelocity, forceMask);
			// forceMask weights the velocity axes first. With hitFullForceVolume 10, a masked
			// speed of 5 gives 0.5, which is then clamped between minVolume and maxVolume.
			float volume = Mathf.Clamp(forceVector.magnitude / hitFullForceVolume, minVolume, maxVolume);
			Toolkit.PlayOneShot(hitClip, collision.collider.audio, volume);
			print("collision: "+this+" force: "+forceVector.magnitude+", vol= "+volume);
		}
	}
}
