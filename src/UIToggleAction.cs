/*
 * A two-state toggle built on UIAction: each OnAction flips toggleState, shows the matching sprite
 * on the inherited spriteRenderer and sends OnToggle. Update and LateUpdate put the sprite back
 * whenever the renderer shows a different one; because of ExecuteInEditMode, this also runs in the
 * editor.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UIComponent))]
public class UIToggleAction : UIAction 
{
	public const string MESSAGE_ON_TOGGLE = "OnToggle";
	
	public Sprite toggleStateOn;
	public Sprite toggleStateOff;

    public bool toggleState = true;

    Sprite sprite 
	{
		get { return toggleState ? toggleStateOn : toggleStateOff; }
    }
        
    void Start()
    {
        ToggleSprite();
    }
    
    void Update()
    {
        if (spriteRenderer != null && spriteRenderer.sprite != sprite)
        {
            ToggleSprite();
        }
    }
    
    void LateUpdate()
    {
    	// Checking again in LateUpdate overrides sprite changes made by other scripts during
    	// Update before the frame is drawn.
    	if (spriteRenderer != null && spriteRenderer.sprite != sprite)
        {
            ToggleSprite();
        }
	}

    void OnAction()
    {
        toggleState = !toggleState;
        ToggleSprite();
        // Sent after the sprite has been updated, so receivers see the new toggleState.
        gameObject.SendMessage(MESSAGE_ON_TOGGLE, SendMessageOptions.DontRequireReceiver);
    }
    
    void Check()
    {
        if (spriteRenderer != null)
        {
            // Missing state sprites are taken from the renderer's current sprite, so if neither is
            // set, both states show the same sprite. Warnings are logged only for what is still
            // missing after that.
            if (toggleStateOn == null)
            {
                toggleStateOn = spriteRenderer.sprite;
            }
            if (toggleStateOff == null)
            {
                toggleStateOff = spriteRenderer.sprite;
            }
        }
        if (toggleStateOn == null)
        {
            Debug.LogWarning("toggle state on missing");
        }
        if (toggleStateOff == null)
        {
            Debug.LogWarning("toggle state off missing");
        }
        if (spriteRenderer == null)
        {
            Debug.LogWarning("sprite render missing");
        }
    }
    
    public void ToggleSprite()
    {
        Check();
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = sprite;
        }
    }
}
