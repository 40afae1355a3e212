/*
 * Shows alerts through Android's native dialog on mobile platforms and through the Alert component
 * elsewhere. The callback for each alert goes onto a stack that mirrors the dialog stack. A single
 * click listener, registered on first use, runs the newest callback with the button label and then
 * pops it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Private helper class.
 */
public static class Helper {
  public static readonly int MAX_ALERTS = 3;

  /// <summary>
  /// Never cleared, so an alert identical to the last accepted one stays suppressed even after it
  /// was closed.
  /// </summary>
  private static string lastAlertHash;

  private static bool actionListenerRegistered = false;
  private static List<Action<string>> alertButtonActionStack = new List<Action<string>>();

  public static bool IsAlertShowing() {
    return alertButtonActionStack.Count > 0;
  }

  public static void ShowAlert(Notification notification, Action<string> buttonAction = null) {
    ShowAlert(notification.title, notification.message, notification.confirm, notification.cancel, buttonAction);
  }

  public static void ShowAlert(string title, string message, string confirmButton = null, string cancelButton = null, Action<string> buttonAction = null) {
    string hash = title + "-" + message + "-" + confirmButton + "-" + cancelButton;
    
    // don't pop up same notification twice
    if (hash == lastAlertHash)
      return;

    // Once three callbacks are pending, further alerts are dropped without notice.
    if (alertButtonActionStack.Count >= MAX_ALERTS)
      return;

    lastAlertHash = hash;

    Debug.Log("Alert: " + title + "; " + message + "; " + confirmButton + "; " + cancelButton);
    
    // The callback is pushed before the dialog is shown, so the click handler always finds it on
    // top.
    Helper.PushAlertAction(buttonAction);
    
    if (String.IsNullOrEmpty(confirmButton) && String.IsNullOrEmpty(cancelButton))
      confirmButton = "Okay";
    
    if (Application.isMobilePlatform) {
      EtceteraAndroid.showAlert(title, message, confirmButton, cancelButton);
    } else {
      Singelton<Alert>.Instance.PushMessage(new Alert.Message(title, message, confirmButton, cancelButton));
    }
  }

  public static void PushAlertAction(Action<string> buttonAction) {
    if (!actionListenerRegistered) {
      actionListenerRegistered = true;

      Action<string> clickedAction = delegate(string button) {
        Action<string> action = alertButtonActionStack[alertButtonActionStack.Count - 1];
        if (action != null)
          action(button);
        PopAlertAction();
      };

      if (Application.isMobilePlatform) {
        EtceteraAndroidManager.alertButtonClickedEvent += clickedAction;
        // A cancelled native dialog reaches the callback as a null button.
        EtceteraAndroidManager.alertCancelledEvent += () => clickedAction(null);
      } else {
        Alert.alertButtonClickEvent += clickedAction;
      }
    }
    alertButtonActionStack.Add(buttonAction);
  }

  public static void PopAlertAction() {
    alertButtonActionStack.RemoveAt(alertButtonActionStack.Count - 1);
  }
}
