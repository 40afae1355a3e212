/*
 * Changes a sprite button's color and scale for each interaction state it receives as an
 * OnStateChange message, and plays actionAudioClip on release. Update writes the chosen scale to
 * the transform each frame, with z kept at 1.
 */
using UnityEngine;
[RequireComponent (typeof (UIComponent))]
public class UIButton : MonoBehaviour {
	public UIComponent uiComponent {
		get {
			return UIComponent.Ensure(gameObject);
		}
	}
	public SpriteRenderer spriteRenderer {
		get {
			return uiComponent.spriteRenderer;
		}
	}
	public AudioClip actionAudioClip;
	Color defaultColor = Color.white;
	public Color hoverColor = Color.white;
	public Color pushColor = Color.white;
	public Color disabledColor = Color.gray;
	
	/// <summary>
	/// These scales are absolute x/y values, not multipliers of the starting scale.
	/// </summary>
	public float hoverScale = 1f;
	public float pushScale = 1f;
	public float disabledScale = 1f;
	float buttonScale = 1f;
	float defaultScale = 1f;
	void Start () {
		if(spriteRenderer) {
			defaultColor = spriteRenderer.color;
		}
		// The default values come from the sprite color and the transform's x scale at Start.
		buttonScale = defaultScale = transform.localScale.x;
	}
	
	void Update() {
		float lastScale = transform.localScale.x;
		transform.localScale = new Vector3(buttonScale,buttonScale,1);
		if((buttonScale != lastScale) && (buttonScale > 0f)) {
			// Child box and circle colliders are scaled by the old scale over the new one, which
			// keeps their world size: going from 1 to 1.2 multiplies a box size by 1/1.2.
			float scaleChange = lastScale/buttonScale;
			Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
			foreach(Collider2D collider in colliders) {
				if(collider is BoxCollider2D) {
					BoxCollider2D box = (BoxCollider2D)collider;
					box.size *= scaleChange;
				}
				if(collider is CircleCollider2D) {
					CircleCollider2D circle = (CircleCollider2D)collider;
					circle.radius *= scaleChange;
				}
			}
		}
	}
	
	void OnStateChange(UIInteractionState state) {
		switch(state) {
		case UIInteractionState.Default:
			if(spriteRenderer) {
				spriteRenderer.color = defaultColor;
			}
			buttonScale = defaultScale;
			break;
		case UIInteractionState.Hover:
			if(spriteRenderer) {
				spriteRenderer.color = hoverColor;
			}
			buttonScale = hoverScale;
			break;
		case UIInteractionState.Pushed:
			if(spriteRenderer) {
				spriteRenderer.color = pushColor;
			}
			buttonScale = pushScale;
			break;
		// Release plays the clip and returns to the default look, the same as Default.
		case UIInteractionState.Released:
			if(actionAudioClip) {
				Toolkit.PlayOneShot(actionAudioClip);
			}
			if(spriteRenderer) {
				spriteRenderer.color = defaultColor;
			}
			buttonScale = defaultScale;
			break;
		case UIInteractionState.Disabled:
			if(spriteRenderer) {
				spriteRenderer.color = disabledColor;
			}
			buttonScale = disabledScale;
			break;
		default:
			Debug.LogWarning("unsupported state: "+state);
			break;
		}
	}
}
