// Stand-in for the Google Analytics plugin: logs the screens that the game reports.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour {
	public void LogScreen(string title) {
		Debug.Log("analytics: screen " + title);
	}

	public void Dispose() {
		Debug.Log("analytics: disposed");
	}
}
