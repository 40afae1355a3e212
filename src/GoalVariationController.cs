/*
 * Cuts a single hole into the goal wall from a cycle of configurations. It moves to the next
 * configuration on reset after a hit, or after every reset when alwaysIncrement is set, but not
 * during a duel. The wall's first mesh is kept as a template, each new mesh replaces the
 * previously generated one, and the collider is updated to match.
 */
using UnityEngine;

public class GoalVariationController : MonoBehaviour {

	public GameObject wall;
	public bool alwaysIncrement = false;
	public int index = 0;
	
	public TextMesh numberText;
	
	public GoalConfig[] goalConfigs = new GoalConfig[5];
	
	private Mesh template;
	
	void Start () {
		SetupMesh(index);
	}
	
	void OnReset() {
		if (SocialController.Instance.currentDuel == null) {
			if (alwaysIncrement || BallController.Instance.result == BallController.ShootResult.Hit) {
				index++;
				SetupMesh(index);
			}
		}
	}
	
	public void SetupMesh(int index) {
		// The template is captured once, so every hole is cut into the unmodified wall.
		if (template == null) template = wall.GetComponent<MeshFilter>().mesh;
		
		Debug.Log("setting mesh for index "+index);
		
		// The index wraps: with five configs, index 7 uses config 2 while the label shows #8.
		var config = goalConfigs[index%goalConfigs.Length];
		Mesh mesh = GoalWallMeshFactory.CreateSingleHoleMesh(template, config.hole, config.radius);
		// The previously generated mesh is destroyed, but the template never is.
		if (wall.GetComponent<MeshFilter>().sharedMesh != template) Destroy(wall.GetComponent<MeshFilter>().sharedMesh);
		wall.GetComponent<MeshFilter>().sharedMesh = mesh;
		wall.GetComponent<MeshCollider>().sharedMesh = wall.GetComponent<MeshFilter>().sharedMesh;
		
		if (numberText != null) {
			numberText.text = "#"+(index+1);
			var numberPosition = numberText.transform.position;
			// Mirrors the label's x position when it sits on the same side as the hole, so the
			// label ends up on the opposite side.
			if ((config.hole.x > 0 && numberPosition.x > 0) || (config.hole.x < 0 && numberPosition.x < 0)) {
				numberPosition.x *= -1;
				numberText.transform.position = numberPosition;
			}
		}
	}
}
