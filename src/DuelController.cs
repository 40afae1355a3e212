/*
 * Runs a duel scene between the local player and an opponent. Start parses the duel's goal layouts
 * and sets the remaining balls. Update shows the scores, and polls the server while a shot is in
 * flight or no second player has joined yet. After each local shot, OnReset stores the recording
 * and the result in slot index and uploads the duel. It then replays opponent shots until
 * replayIndex catches up with index. SwitchControl hands the turn between the players and sets the
 * goal mesh for the shot being shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;

public class DuelController : MonoBehaviour {

	public Animator duelUIAnimator;
	public AvatarController nextPlayerAvatar;
	public TextMesh nextPlayerTeaser;
	public ReplayController replayController;
	public InfoTextController infoTextController;

	public GameObject score;
	public TextMesh localScoreText;
	public TextMesh remoteScoreText;

	public float duelUpdateRate = 5f;

	private float lastDuelUpdate;
	private float age;
	
	public GoalVariationController goalVariation {
		get {
			return GetComponent<GoalVariationController>();
		}
	}

	public Duel currentDuel {
		get {
			return Singelton<SocialController>.Instance.currentDuel;
		}
	}

	public string playerId {
		get {
			return Singelton<SocialController>.Instance.player.id;
		}
	}

	public string oppenentId {
		get {
			return currentDuel.GetOpponent(playerId);
		}
	}

	/// <summary>
	/// The number of results already stored for the local player, which is also the slot for the
	/// next local shot.
	/// </summary>
	public int index {
		get {
			return currentDuel.ResultCount(playerId);
		}
	}

	public int replayIndex {
		get {
			return currentDuel.GetReplayIndex(playerId);
		}
		set {
			currentDuel.SetReplayIndex(playerId, value);
		}
	}

	void Start() {
		// Without a duel the scene has nothing to run, so it returns to the main menu.
		if (currentDuel == null) {
			Debug.LogError ("there is no current duel");
			Application.LoadLevel(Constants.LEVEL_MAIN_MENU);
			return;
		}
		lastDuelUpdate = Time.time;

		goalVariation.goalConfigs = ParseGloalConfigs (currentDuel.goalConfig);
		
		// Balls left to shoot equal the duel's total minus the shots already taken.
		Singelton<GameController>.Instance.balls = currentDuel.balls - index;
		goalVariation.SetupMesh (index);
	}	
	
	void Update() {
		if (currentDuel == null) {
			return;
		}

		age += Time.deltaTime;

		// Scores show only when no info text is displayed and more than 3 seconds have passed
		// since the scene began.
		score.SetActive(infoTextController.targetText == string.Empty && age > 3f);
		localScoreText.text = string.Empty + currentDuel.HitCount(playerId, -1);
		remoteScoreText.text = string.Empty + currentDuel.HitCount(oppenentId, currentDuel.GetReplayIndex(playerId));

		// Polls at most once every duelUpdateRate seconds. The timestamp is set before the
		// request, so a slow reply does not cause repeat requests.
		if (Time.time - lastDuelUpdate > duelUpdateRate) {
			if(Singelton<GameController>.Instance.phase == GameController.ShootPhase.Following
			   || string.IsNullOrEmpty(currentDuel.player2)){
				lastDuelUpdate = Time.time;
				Singelton<ServiceClient>.Instance.UpdateDuel(currentDuel, null, delegate(JSONResult<Duel> result) {
					if (!result.errorCode.HasValue) {
						lastDuelUpdate = Time.time;
						if (currentDuel != null) {
							currentDuel.Update(result.payload);
						}
					}
				});
			}
		}
	}
	
	void OnReset() {
		if (currentDuel == null) {
			return;
		}
		Singelton<BallController>.Instance.recording.StopRecoring();

		// An empty recording still goes through storing and uploading; the player only gets an
		// alert.
		if (string.IsNullOrEmpty(Singelton<BallController>.Instance.recording.recordedData)) {
			Helper.ShowAlert("Error", "Couldn't save recording");
		}
		// A failure while writing the slot is shown as an alert, and the flow still goes on to the
		// camera reset and the upload.
		try {
			bool hit = (Singelton<GameController>.Instance.lastResult == BallController.ShootResult.Hit);
			currentDuel.GetRecording(playerId)[index] = Singelton<BallController>.Instance.recording.recordedData;
			currentDuel.GetResults(playerId)[index] = hit ? Duel.RESULT_HIT : Duel.RESULT_MISS;

		} catch (Exception ex) {
			Helper.ShowAlert("Error", "Exception: " + ex);
		}
		DragRotationCameraController.Instance.Reset ();
		
		Debug.Log("updating duel data...");

		Singelton<ServiceClient>.Instance.UpdateDuel(currentDuel, playerId, delegate(JSONResult<Duel> result) {
			if (!result.errorCode.HasValue && result.payload != null) {
				lastDuelUpdate = Time.time;
				if (currentDuel != null) {
					currentDuel.Update(result.payload);
				}
			}
		});

		StartCoroutine(ShowOpponentRecordedData());
	}
	
	IEnumerator ShowOpponentRecordedData() {
		if (replayIndex < currentDuel.RecordingCount (oppenentId)) {
			string recordedData = currentDuel.GetRecording(oppenentId)[replayIndex];
			if (recordedData != null) {
				yield return StartCoroutine (SwitchControl (controlOnMe:false));
				replayController.ParseReplayData(recordedData);
		
				replayController.StartReplay();
				do {
					yield return 0;
				} while (replayController.IsPlayingReplay());
				// The increment writes through the property's setter, and the new value is then
				// set again.
				currentDuel.SetReplayIndex(playerId, ++replayIndex);
				
				// The turn returns to the local player once their next shot is due and balls
				// remain. For example, with index 2, it returns when replayIndex reaches 2.
				// Otherwise the next opponent shot is replayed.
				if (index < currentDuel.balls && replayIndex >= index) {
					yield return StartCoroutine(SwitchControl(controlOnMe:true));
				} else {
					StartCoroutine (ShowOpponentRecordedData ());
				}
			} else {
				Debug.LogWarning ("couldn't access data!");
				currentDuel.SetReplayIndex(playerId,++replayIndex);
				yield return StartCoroutine(SwitchControl(controlOnMe:true));
			}
		} else {
			Debug.LogWarning ("no new recorded data found!");
			// With no unseen opponent shots, the local player keeps shooting while balls remain;
			// otherwise the game returns to the main menu.
			if (index < currentDuel.balls) {
				yield return StartCoroutine(SwitchControl(controlOnMe:true));
			} else {
				Application.LoadLevel(Constants.LEVEL_MAIN_MENU);
			}
		}
	}

	IEnumerator SwitchControl(bool controlOnMe) {
		// The teaser animation and the waits of 1 s and 1.2 s happen only when control changes
		// sides; otherwise the camera and goal reset at once.
		if (nextPlayerAvatar.local != controlOnMe) {
			nextPlayerAvatar.local = controlOnMe;
			nextPlayerTeaser.text = controlOnMe ? Localize.Text("TURNING_BACK") : Localize.Text("TURNING_OVER");
			duelUIAnimator.SetTrigger("NextPlayer");
			yield return new WaitForSeconds(1f);
			DragRotationCameraController.Instance.Reset();
			goalVariation.SetupMesh (controlOnMe ? index : replayIndex);
			yield return new WaitForSeconds(1.2f);		
		} else {
			DragRotationCameraController.Instance.Reset();
			goalVariation.SetupMesh (controlOnMe ? index : replayIndex);
		}
	}

	private float Parse (string token) {
		// should stay locale independent - currently it's only used with application generated goal configs
		return float.Parse(token, CultureInfo.InvariantCulture.NumberFormat);
	}	

	GoalConfig[] ParseGloalConfigs(string goalConfigData) {
		List<GoalConfig> result = new List<GoalConfig> ();
		
		// Each config takes three tokens: x, y and radius. For "1;2;3;4;5;6;" the split gives 7
		// tokens. The loop runs at i = 0 and at i = 3, then stops at 6, which yields two configs.
		string[] token = goalConfigData.Split (';');
		int i = 0;
		while (i < token.Length - 3) {
			GoalConfig config = new GoalConfig();
			config.hole = new Vector2(Parse(token[i++]), Parse(token[i++]));
			config.radius = Parse(token[i++]);
			result.Add(config);
		}
		return result.ToArray ();
	}
}
