/*
 * Logs the main menu screen view on start, forces normal time scale each frame and disposes the
 * tracker on destroy.
 */
using UnityEngine;

public class NavigationController : MonoBehaviour {

	public GoogleAnalyticsV3 googleAnalytics;

	private void Start () {
		googleAnalytics.LogScreen ("Main Menu");
	}

	private void Update () {
		Time.timeScale = 1;
	}

	private void OnDestroy () {
		googleAnalytics.Dispose ();
	}
}
