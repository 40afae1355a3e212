/*
 * Drives a level-select button. From saved progress it shows the locked, unlocked or stars state,
 * lights up to three stars, and loads the scene named "Level" plus the number when pressed.
 * ExecuteInEditMode makes Start and Update run in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class LoadLevelAction : UIAction {

	public int level;
	public int currentLevelStars;
	public GameObject locked;
	public GameObject unlocked;
	public GameObject stars;
	public SpriteRenderer firstStar;
	public SpriteRenderer secondStar;
	public SpriteRenderer thirdStar;

	void Start() {
		bool levelSaved = Persistence.LevelSaved(level);
		// Level 1 is never locked. Every other level unlocks once the previous level has at least
		// one star.
		if (level == 1) {
			locked.SetActive(false);
			unlocked.SetActive(!levelSaved);
			stars.SetActive(levelSaved);
		} else {
			int previousLevelStars = Persistence.LoadStars (level - 1);
			stars.SetActive (previousLevelStars > 0 && levelSaved);
			unlocked.SetActive (previousLevelStars > 0 && !levelSaved);
			locked.SetActive (previousLevelStars <= 0);
		}

		currentLevelStars = Persistence.LoadStars (level);
		if (firstStar != null) firstStar.gameObject.SetActive (currentLevelStars >= 1);
    	if (secondStar != null) secondStar.gameObject.SetActive (currentLevelStars >= 2);
    	if (thirdStar != null)  thirdStar.gameObject.SetActive (currentLevelStars >= 3);

		// The button is enabled exactly when the locked marker is not shown.
		Enabled = !locked.activeSelf;
	}

	void Update() {
		// The label is refreshed every frame, so a changed level number shows up immediately,
		// including in the editor.
		this.GetComponentInChildren<TextMesh>().text = "Level " + level;
	}

	void OnAction() {
		Application.LoadLevel ("Level" + level);
	}
}
