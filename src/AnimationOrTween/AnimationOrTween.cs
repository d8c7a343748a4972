/*
 * Enumerations for playback direction, when to disable or enable an object, and which input event
 * starts playback.
 */
namespace AnimationOrTween {
public enum Direction {
	Reverse = -1,
	Toggle  = 0,
	Forward = 1,
}

public enum DisableCondition {
	/// <summary>
	/// The values match Direction's: -1 as in Reverse, 0 as in Toggle, 1 as in Forward.
	/// </summary>
	DisableAfterReverse = -1,
	DoNotDisable        = 0,
	DisableAfterForward = 1,
}

public enum EnableCondition {
	DoNothing      = 0,
	EnableThenPlay = 1,
}

public enum Trigger {
	OnClick,
	OnHover,
	OnPress,
	OnHoverTrue,
	OnHoverFalse,
	OnPressTrue,
	OnPressFalse,
	OnActivate,
	OnActivateTrue,
	OnActivateFalse,
	OnDoubleClick,
	OnSelect,
	OnSelectTrue,
	OnSelectFalse,
}
}
