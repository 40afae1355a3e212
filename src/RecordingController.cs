/*
 * Records this object's position and Euler rotation into a semicolon-separated string while
 * recording is on. LateUpdate samples at most framesPerSecond times a second, plus any frame
 * flagged by RecordNextFrame, and stops after a final sample once duration is reached.
 * StartRecoring resets state and forces a first sample, and StopRecoring publishes the text.
 */
using UnityEngine;
using System.Text;

public class RecordingController : MonoBehaviour {

	public float framesPerSecond;
	public float duration;

	private float time;
	private float lastTime;
	private bool recordNextFrame;
	private StringBuilder recorderStringBuilder;
	private int recordingDataSetCount;

	public bool recording { get; private set; }
	public string recordedData { get; private set; }

	private void LateUpdate () {
		if (this.recording) {
			this.time += Time.deltaTime;
			
			// The final sample is taken at or past duration before stopping, so the record covers
			// the whole span.
			if (this.time >= this.duration) {
				this.AddDataToRecording ();
				this.StopRecoring ();
			} else if (this.recordNextFrame || this.time - this.lastTime >= 1.0f / this.framesPerSecond) {
				this.AddDataToRecording ();
			}
		}
	}

	private void AddDataToRecording () {
		this.recordingDataSetCount++;
        this.recordNextFrame = false;
        this.lastTime = this.time;

		// Each sample has seven fields: time to three decimals, then x, y and z and three Euler
		// angles to two decimals, each followed by a semicolon, as in 0.5;1.2;0;3;0;90;0;
		this.recorderStringBuilder.Append (this.time.ToString ("0.###")).Append (";");

		this.recorderStringBuilder.Append (this.transform.position.x.ToString ("0.##")).Append (";");
		this.recorderStringBuilder.Append (this.transform.position.y.ToString ("0.##")).Append (";");
		this.recorderStringBuilder.Append (this.transform.position.z.ToString ("0.##")).Append (";");

		this.recorderStringBuilder.Append (this.transform.rotation.eulerAngles.x.ToString ("0.##")).Append (";");
		this.recorderStringBuilder.Append (this.transform.rotation.eulerAngles.y.ToString ("0.##")).Append (";");
		this.recorderStringBuilder.Append (this.transform.rotation.eulerAngles.z.ToString ("0.##")).Append (";");
	}

	public void RecordNextFrame () {
		recordNextFrame = true;
	}

	public void StartRecoring () {
		if (!this.recording) {
			Debug.Log ("start recording with " + this.framesPerSecond + " fps");
			this.recording = true;
			this.time = 0;
			this.lastTime = 0;
			this.recorderStringBuilder = new StringBuilder ();
			this.recordingDataSetCount = 0;
			this.recordNextFrame = true;
		}
	}

	public void StopRecoring () {
		if (this.recording) {
			this.recording = false;
			// Keeps the text of the last finished recording until the next stop.
			this.recordedData = this.recorderStringBuilder.ToString ();
			print ("recorded: " + this.recordingDataSetCount + " data sets = " + this.recorderStringBuilder.Length + " bytes -> " + this.recordedData.Length + " compressed");
		}
	}
}
