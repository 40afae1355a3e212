using UnityEngine;
[RequireComponent (typeof (UIComponent))]
public class UIAction : MonoBehaviour {
	public UIComponent UIComponent {
		get {
			return UIComponent.Ensure(gameObject);
		}
	}
	/// <summary>
	/// The sprite renderer.
	/// </summary>
	public SpriteRenderer spriteRenderer {
		get {
			return UIComponent.spriteRenderer;
		}
	}
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="UIAction"/> is enabled.
	/// </summary>
	/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
	public bool Enabled {
		get {
			return UIComponent.Enabled;
		}
		set {
			UIComponent.Enabled = value;
		}
	}
}
