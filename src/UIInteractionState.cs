/// <summary>
/// States a UI control can be in as input acts on it: default, hovered, pushed, released or
/// disabled.
/// </summary>
public enum UIInteractionState
{
	Default,
	Hover,
	Pushed,
	Released,
	Disabled
}
