using UnityEngine;
using System.Collections.Generic;
[ExecuteInEditMode]
public class UIComponent : MonoBehaviour {
	public const string MESSAGE_ON_ACTION = "OnAction";
	public const string MESSAGE_ON_STATE_CHANGE = "OnStateChange";
	public const string MESSAGE_ON_DRAG = "OnDrag";
	public static GameObject firstResponder;
	bool disabledByTopDialog;
	
	public bool uiEnabled = true;
	
	
	static List<object> controlLock = new List<object>();
	public static void AddControlLock(object o) {
		if(!controlLock.Contains(o)) {
			controlLock.Add(o);
		}
	}
	public static void RemoveControlLock(object o) {
		if(controlLock.Contains(o)) {
			controlLock.Remove(o);
		} else {
			Debug.LogWarning("Control Lock not found");
		}
	}
	public static bool HasControlLock() {
		return controlLock.Count > 0;
	}
	
	public UIInteractionState state { get; private set;}
	
	
	public Camera uiCamera;
	
	public LayerMask layerMask = -1;
	
	/// <summary>
	/// Gets the component collider.
	/// </summary>
	/// <value>The component collider.</value>
	public Collider2D componentCollider {
		get {
			return GetComponent<Collider2D>();
		}
	}
	/// <summary>
	/// Gets the sprite renderer.
	/// </summary>
	/// <value>The sprite renderer.</value>
	public SpriteRenderer spriteRenderer {
		get {
			return GetComponent<SpriteRenderer>();
		}
	}
	/// <summary>
	/// The key code.
	/// </summary>
	public KeyCode keyCode;
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="UIComponent"/> is enabled.
	/// </summary>
	/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
	public bool Enabled {
		get {
			return uiEnabled && !disabledByTopDialog;
		}
		set {
			uiEnabled = value;
		}
	}
	
	/// <summary>
	/// Ensure the specified gameObject.
	/// returns <see cref="UIComponent"/>
	/// </summary>
	/// <param name="gameObject">Game object.</param>
	public static UIComponent Ensure(GameObject gameObject) {
		var component = gameObject.GetComponent<UIComponent>();
		if(component == null) {
			component = gameObject.AddComponent<UIComponent>();
		}
		return component;
	}
	/// <summary>
	/// Determines if the gameObject is first responder.
	/// </summary>
	/// <returns><c>true</c> if is first responder the specified gameObject; otherwise, <c>false</c>.</returns>
	/// <param name="gameObject">Game object.</param>
	public static bool IsFirstResponder(GameObject gameObject) {
		var component = Ensure(gameObject);
		return component.IsFirstResponder();
	}
	/// <summary>
	/// Fires the action.
	/// </summary>
	/// <param name="gameObject">Game object.</param>
	public static void FireAction(GameObject gameObject) {
		var component = Ensure(gameObject);
		component.FireAction();
	}
	void Start () {
		uiCamera = Toolkit.FindUICamera();
	}
	
	void Update () {
		if(componentCollider == null) {Debug.LogWarning("missing Collider2D"); return;}
		if(HasControlLock()) {return;};
		if(!Application.isPlaying) { return;};
		
		disabledByTopDialog = false;
		if(UIDialog.TopDialog != null && UIDialog.TopDialog.gameObject.activeSelf && !Toolkit.ContainsChild(UIDialog.TopDialog.transform,transform)) {
			disabledByTopDialog = true;
		}
		if(state == UIInteractionState.Released) {
			FireStateChange(UIInteractionState.Default);
		}
		if(Enabled) {
			if(!dragging && state == UIInteractionState.Pushed) {
				dragging = true;
				dragPoint = Input.mousePosition;
			}
			if(dragging && (state != UIInteractionState.Pushed)) {
				dragging = false;
			}
			if(dragging) {
				var newDragPoint = Input.mousePosition;
				var drag = newDragPoint - dragPoint;
				FireDrag(drag);
				dragPoint = newDragPoint;
			}
			var hasContact = false;
			Input.multiTouchEnabled = true;
			foreach(var touch in Input.touches) {
				var worldPoint = WorldPoint(new Vector3(touch.position.x,touch.position.y,0));
				var colliders = Physics2D.OverlapPointAll(worldPoint,layerMask);
				if(System.Array.IndexOf(colliders, componentCollider) >= 0) {
					hasContact = true;
					if((touch.phase != TouchPhase.Ended) && (state == UIInteractionState.Default)) {
						FireStateChange(UIInteractionState.Hover);
					}
					if((touch.phase == TouchPhase.Began) && (state != UIInteractionState.Default)) {
						FireStateChange(UIInteractionState.Pushed);
					}
					if(state == UIInteractionState.Pushed && touch.phase == TouchPhase.Ended) {
						FireAction();
					}
				}
			}
			 
			if(!hasContact) {
				FireStateChange(UIInteractionState.Default);
			}
			if(Input.GetKeyDown(keyCode)) {
				FireAction();
			}
			if(state == UIInteractionState.Disabled) {
				FireStateChange(UIInteractionState.Default);
			}
		}
		else {
			FireStateChange(UIInteractionState.Disabled);
			if(IsFirstResponder())firstResponder = null;
		}
	}
	public bool IsFirstResponder() {
		return gameObject == firstResponder;
	}
	public void FireAction() {
		FireStateChange(UIInteractionState.Released);
		SendMessage(MESSAGE_ON_ACTION,SendMessageOptions.DontRequireReceiver);
	}
	public void FireStateChange(UIInteractionState newState) {
		if(newState != state) {
			state = newState;
			SendMessage(MESSAGE_ON_STATE_CHANGE, newState, SendMessageOptions.DontRequireReceiver);
		}
	}
	bool dragging;
	Vector3 dragPoint;
	public void FireDrag(Vector2 relativeDrag) {
		if(relativeDrag.magnitude > 0)SendMessage(MESSAGE_ON_DRAG, relativeDrag, SendMessageOptions.DontRequireReceiver);
	}
	/// <summary>
	/// gets the touch screen point in the world using this reference camera
	/// </summary>
	public Vector3 WorldPoint(Vector3 screenPoint) {
		if(uiCamera == null) {
			uiCamera = Toolkit.FindUICamera();
		}
		return WorldPoint(screenPoint,uiCamera);
	}
	/// <summary>
	/// gets the touch screen point in the world using the specified camera
	/// </summary>
	public static Vector3 WorldPoint(Vector3 screenPoint,Camera camera) {
		Vector3 p = Vector3.zero;
		Plane playerPlane = new Plane(Vector3.forward, Vector3.zero);
		Ray ray = camera.ScreenPointToRay(screenPoint);
		float dist;
		if (playerPlane.Raycast (ray, out dist)) {
			p = ray.GetPoint (dist);
		}
		p.z = 0;
		return p;
	}
}
