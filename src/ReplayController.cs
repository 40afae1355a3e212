/*
 * Plays back a recorded ball flight in three steps. ParseReplayData turns a ';'-separated string
 * of seven numbers per sample (time, position x y z, Euler x y z) into samples. StartReplay makes
 * the Rigidbody kinematic and puts the ball on the first sample. Update then interpolates between
 * neighbouring samples each frame. At the last sample, physics resumes, BallController.Reset runs
 * and the GameController resets its camera.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ReplayController : MonoBehaviour {

	private List<RecordData> recordData = new List<RecordData> ();
	private float time;
	private int index;
	private bool playing;

	private float Parse (string token) {
		// recordings are written with the writer's decimal separator
		return float.Parse (token.Replace (',', '.'), CultureInfo.InvariantCulture);
	}

	public void ParseReplayData (string replayData) {
		this.recordData.Clear ();

		if (string.IsNullOrEmpty (replayData)) {
			return;
		}

		var token = replayData.Split (';');

		// An incomplete trailing group is dropped. For example, two samples followed by a final
		// ';' split into 15 tokens and give two samples.
		for (var i = 0; i + 7 <= token.Length; i += 7) {
			RecordData data;
			data.time = this.Parse (token [i]);
			data.position = new Vector3 (this.Parse (token [i + 1]), this.Parse (token [i + 2]), this.Parse (token [i + 3]));
			data.rotation = Quaternion.Euler (this.Parse (token [i + 4]), this.Parse (token [i + 5]), this.Parse (token [i + 6]));
			this.recordData.Add (data);
		}
	}

	public void StartReplay () {
		if (this.recordData.Count == 0) {
			Debug.LogWarning ("no replay data");
			return;
		}

		this.time = this.recordData [0].time;
		this.index = 0;
		this.playing = true;
		this.GetComponent<Rigidbody> ().isKinematic = true;
		this.Apply (this.recordData [0], this.recordData [0], 0);
	}

	public bool IsPlayingReplay () {
		return this.playing;
	}

	private void Apply (RecordData from, RecordData to, float t) {
		this.transform.position = Vector3.Lerp (from.position, to.position, t);
		this.transform.rotation = Quaternion.Slerp (from.rotation, to.rotation, t);
	}

	private void Update () {
		if (!this.playing) {
			return;
		}

		this.time += Time.deltaTime;

		while (this.index < this.recordData.Count - 1 && this.recordData [this.index + 1].time <= this.time) {
			this.index++;
		}

		if (this.index >= this.recordData.Count - 1) {
			this.playing = false;
			this.GetComponent<Rigidbody> ().isKinematic = false;
			this.GetComponent<BallController> ().Reset ();
			Singelton<GameController>.Instance.ResetCamera ();
		} else {
			var from = this.recordData [this.index];
			var to = this.recordData [this.index + 1];
			// The divisor's floor of 0.001 keeps two samples with equal times from dividing by
			// zero.
			this.Apply (from, to, (this.time - from.time) / Mathf.Max (to.time - from.time, 0.001f));
		}
	}
}
