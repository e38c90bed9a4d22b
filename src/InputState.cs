public enum InputState {
	NONE,
	CUT,
	ROTATE,
	GRISP
}

// Tags compared by name (the dish prefab is tagged "CutObject").
public enum TagMaskDef {
	CutObject
}
