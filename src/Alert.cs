/*
 * Shows a stack of modal dialog messages with Unity's immediate-mode GUI and reports which button
 * was pressed. Callers push messages, and OnGUI draws only the newest one as a 220x100 window
 * centred on the screen. A button click pops that message first and then raises
 * alertButtonClickEvent with the button's label, so subscribers see the stack already reduced.
 * Each push and pop also passes the message to UIComponent's control-lock calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Alert : Singelton<Alert> {
  private Rect rect;
  /// <summary>
  /// Receives the label of the clicked button, either confirmButton or cancelButton.
  /// </summary>
  public static event Action<string> alertButtonClickEvent;

  /// <summary>
  /// Used as LIFO: the last element is both the one drawn and the one popped.
  /// </summary>
  private List<Message> stack = new List<Message>();

  public void PushMessage(Message message) {
    Debug.Log("pushing alert message onto stack");
    UIComponent.AddControlLock(message);
    stack.Add(message);
  }
  /// <summary>
  /// Expects a non-empty stack; with no messages the index Count - 1 is -1 and the lookup throws.
  /// </summary>
  public void PopMessage() {
     Debug.Log("pop alert message from stack");
    Message message = stack[stack.Count - 1];
    stack.RemoveAt(stack.Count - 1);
    UIComponent.RemoveControlLock(message);
    Debug.Log("has control lock: " + UIComponent.HasControlLock());
  }

  void OnGUI() {
    if (stack.Count > 0) {
      GUI.EnableRetina();
      
      Message message = stack[stack.Count - 1];
      // Half the screen size is the centre point, e.g. a width of 1024 gives 512 and a window x of
      // 512 - 110 = 402.
      float dialogWidth = GUI.Width / 2;
      float dialogHeight = GUI.Height / 2;
      float controlWidth = 220;
      float controlHeight = 100;
      rect = new Rect(dialogWidth - controlWidth / 2, dialogHeight - controlHeight / 2, controlWidth, controlHeight);
      UnityEngine.GUI.Window(0, rect, DialogWindow, message.title);
    }
  }

  /// <summary>
  /// Reads the rect field that OnGUI set just before opening the window, so it relies on that call
  /// order. With width 220, the left button spans x 10..100, the right 120..210 and the single
  /// centred one 65..155.
  /// </summary>
  private void DialogWindow(int windowId) {
    Message message = stack[stack.Count - 1];
    
    int yOffset = 20;
  
    // messageLabel
    UnityEngine.GUI.Label(new Rect(10, yOffset, rect.width - 20, 35), message.message);
    yOffset += 40;
    
    // buttons
    Rect leftButtonRect = new Rect(10, yOffset, rect.width / 2 - 20, 30);
    Rect rightButtonRect = new Rect(rect.width / 2  + 10, yOffset, rect.width / 2 - 20, 30);
    Rect fullButtonRect = new Rect(rect.width / 4 + 10, yOffset, rect.width / 2 - 20, 30);
    
    // Two buttons are drawn side by side only when both labels are non-empty; otherwise at most
    // one centred button appears, and none if both are empty.
    if(!String.IsNullOrEmpty(message.cancelButton) && !String.IsNullOrEmpty(message.confirmButton)) {
      if (UnityEngine.GUI.Button(leftButtonRect, message.confirmButton)) {
        PopMessage();
        if(alertButtonClickEvent != null)
          alertButtonClickEvent(message.confirmButton);
      }
      
      if (UnityEngine.GUI.Button(rightButtonRect, message.cancelButton)) {
        PopMessage();
        if(alertButtonClickEvent != null)
          alertButtonClickEvent(message.cancelButton);
      }
    } else {
      if (!string.IsNullOrEmpty(message.cancelButton) && UnityEngine.GUI.Button(fullButtonRect, message.cancelButton)) {
        PopMessage();
        if (alertButtonClickEvent != null)
          alertButtonClickEvent(message.cancelButton);
      }
      
      if (!String.IsNullOrEmpty(message.confirmButton) && UnityEngine.GUI.Button(fullButtonRect, message.confirmButton)) {
        PopMessage();
        if(alertButtonClickEvent != null)
          alertButtonClickEvent(message.confirmButton);
      }
    }
  }
  
  public class Message {
    public string title, message;
    public string confirmButton;
    public string cancelButton;

    public Message(string title, string message, string confirmButton, string cancelButton) {
      this.title = title;
      this.message = message;
      this.confirmButton = confirmButton;
      this.cancelButton = cancelButton;
    }
  }
}
