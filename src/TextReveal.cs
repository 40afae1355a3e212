/*
 * Types the TextMesh text out letter by letter, keeping the unrevealed tail inside a color tag
 * inserted at the current letter index. Start wraps the text once through TextNewline and disables
 * its per-frame rewrite while the tags are present; it is re-enabled when the reveal ends. Restart
 * resets progress and begins after an optional delay.
 */
using UnityEngine;

public class TextReveal : MonoBehaviour {
	const string START = "<color=#0000>";
	const string STOP = "</color>";
	
	public bool start;
	public float delay;
    public float lettersPerSecond = 50;
	
	private string originalText;
	int letterIndex;
	float revealTime;
	
	TextMesh textMesh;
	TextNewline textNewline;
	private void Start() {
		textNewline = GetComponent<TextNewline>();
		textNewline.enabled = false;
		textMesh = GetComponent<TextMesh>();
		originalText = textNewline.BreakText(textMesh.text
				.Replace(START,string.Empty)
				.Replace(STOP,string.Empty));
		textMesh.text = START+originalText+STOP;
		revealTime = 0;
		letterIndex = 0;
		revealTime = 0;
	}
	
	public void Restart(float delay = 0) {
		this.delay = delay;
		Start();
		start = true;
	}
	
	public bool IsRevealing {
		get {
			return start && (textMesh.text != originalText);
		}
	}
	
	void LateUpdate() {
		if(!start) {
			return;
		}
		delay -= Time.deltaTime;
		if(delay > 0) {
			return;
		}
		delay = 0;
		revealTime += Time.deltaTime;
		float letterTime = 1f/lettersPerSecond;
		
		// Whole letters are taken from the elapsed time and the rest is carried over: at 50 per
		// second, a 0.05 s frame reveals 2 letters and keeps 0.01 s.
		while(revealTime >= letterTime) {
			letterIndex ++;
			revealTime -= letterTime;
		}
		textMesh.richText = true;
		if(letterIndex < originalText.Length) {
			textMesh.text = originalText.Insert(letterIndex,START)+STOP;
		}
		else {
			textMesh.text = originalText;
			start = false;
			textNewline.enabled = true;
		}
	}
}
