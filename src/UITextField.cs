/*
 * Makes a TextMesh an editable text field that is fed by the touch-screen keyboard while this
 * object is UIComponent's first responder. Each Update strips the cursor, opens the keyboard when
 * the field has focus, copies the keyboard text into the mesh up to maxLength, fires the action
 * when input is done, sends OnTextChanged on edits, and adds a blinking cursor. Losing focus or
 * closing the keyboard clears the keyboard reference. A Released interaction state asks for focus.
 */
using UnityEngine;

[RequireComponent(typeof(UIComponent))]
public class UITextField : MonoBehaviour 
{
	public const string MESSAGE_ON_TEXT_CHANGED = "OnTextChanged";
	
	public bool becomeFirstResponder = false;
	public TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.ASCIICapable;
	public bool hideInputAboveKeyboard = true;
	public int maxLength = 20;
	public string cursor = "|";
	public float cursorSpeed = 2.0f;
	public bool autoDismissKeyboard = true;
	
	private TouchScreenKeyboard keyboard = null;
	
	public TextMesh textMesh
	{
		get { return GetComponentInChildren<TextMesh>(); }
	}
	
	public string text
	{
		get 
		{
			return RemoveCursor(textMesh.text);
		}
		set 
		{
			textMesh.text = value;
		}
	}
	
	public string IvisibleCursor
	{
		// Wraps the cursor in a rich-text color tag, which is why richText is turned on while the
		// field has focus; the hidden cursor keeps its space in the layout.
		get { return "<color=#0000>" + cursor + "</color>"; }
	}
	
	public void DismissKeyboard()
	{
		if (keyboard != null)
		{
			keyboard.active = false;
		}
	}

	private void OnDisable()
	{
		// Only a field that has focus closes the keyboard when it is disabled.
		if (autoDismissKeyboard && UIComponent.IsFirstResponder(gameObject))
		{
			DismissKeyboard();
		}
	}

	private void Update()
	{
		// The cursor is stripped first so that the change check and the keyboard never see it.
		text = RemoveCursor(text);
		string _text = text;
		
		if (UIComponent.IsFirstResponder(gameObject))
		{
			textMesh.richText = true;
			
			if (keyboard == null)
			{
				// When focus is first gained, the field is cleared, so the keyboard opens empty
				// and the earlier text is lost.
				text = string.Empty;
			}
			
			TouchScreenKeyboard.hideInput = hideInputAboveKeyboard;
			
			if (keyboard == null)
			{
				keyboard = TouchScreenKeyboard.Open(text, keyboardType, false, false, false);
			}
			
			if (keyboard.text.Length > maxLength)
			{
				// The clipped text is written back so the keyboard also shows the limit.
				keyboard.text = keyboard.text.Substring(0, maxLength);
			}
			text = keyboard.text;

			// DONE
			if (keyboard.done)
			{
				// After the action fires, focus is dropped, and the steps below close and release
				// the keyboard in the same frame.
				UIComponent.FireAction(gameObject);
				UIComponent.firstResponder = null;
			}
	
			// TEXT CHANGED
			if (_text != text)
			{
				SendMessage(MESSAGE_ON_TEXT_CHANGED, text, SendMessageOptions.DontRequireReceiver);
			}
					
			// BLINK CURSOR
			if ((int)(cursorSpeed * Time.time)%2 == 0)
			{
				text = AddCursor(text, cursor);
			}
			else
			{
				text = AddCursor(text, IvisibleCursor);
			}
		}
		else if (becomeFirstResponder)
		{
			// This is a one-time request: it takes focus and clears itself, and the keyboard opens
			// on the next Update.
			UIComponent.firstResponder = gameObject;
			becomeFirstResponder = false;
		}

		// INACTIVE
		if (!UIComponent.IsFirstResponder(gameObject) && keyboard != null)
		{
			// A field without focus deactivates its keyboard, and the dismissal step below then
			// releases it.
			keyboard.active = false;
		}
		
		// DISMISSED
		if (keyboard != null && !keyboard.active)
		{
			keyboard = null;
			UIComponent.firstResponder = null;
		}
	}
	
	private void OnStateChange(UIInteractionState state)
	{
		if (state == UIInteractionState.Released)
		{
			UIComponent.firstResponder = gameObject;
		}
	}
	
	string AddCursor(string str, string cursor)
	{
		// The cursor is not added again if the text already ends with it.
		if (!string.IsNullOrEmpty(cursor) && !str.EndsWith(cursor))
		{
			str += cursor;
		}
		return str;
	}
	
	string RemoveCursor(string str)
	{
		// The visible cursor and then the hidden cursor are each checked and stripped in turn.
		if (!string.IsNullOrEmpty(cursor) && str.EndsWith(cursor))
		{
			str = str.Substring(0,str.Length - cursor.Length);
		}
		if (!string.IsNullOrEmpty(IvisibleCursor) && str.EndsWith(IvisibleCursor))
		{
			str = str.Substring(0,str.Length - IvisibleCursor.Length);
		}
		return str;
	}
}
