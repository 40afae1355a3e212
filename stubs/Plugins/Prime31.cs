// Stand-ins for the Prime31 Android plugins: native alerts (only used on mobile platforms) and
// Google Cloud Messaging, whose registration answers on a later frame with a token made per run.
using System;
using UnityEngine;

public static class EtceteraAndroid {
	public static void showAlert(string title, string message, string positiveButton, string negativeButton) {
		Debug.Log("native alert: " + title + "; " + message);
	}
}

public static class EtceteraAndroidManager {
	public static event Action<string> alertButtonClickedEvent;
	public static event Action alertCancelledEvent;
}

public static class GoogleCloudMessaging {
	static readonly string token = "gcm-" + Guid.NewGuid().ToString("N");

	public static void register(string senderId) {
		Toolkit.InvokeDelayedAction(0, () => GoogleCloudMessagingManager.OnRegistrationSucceeded(token));
	}
}

public static class GoogleCloudMessagingManager {
	public static event Action<string> registrationSucceededEvent;
	public static event Action<string> registrationFailedEvent;

	internal static void OnRegistrationSucceeded(string token) {
		if (registrationSucceededEvent != null) registrationSucceededEvent(token);
	}
}
