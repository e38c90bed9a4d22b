// YESNO keeps the buttons the dialog prefab has; OK and YES_NO set them.
public enum EX2D_DialogType {
	NONE,
	OK,
	YES_NO,
	YESNO
}

public enum EX2D_DialogButtonType {
	NONE,
	OK,
	YES,
	NO
}

public delegate void EX2D_DialogCallback(EX2D_DialogButtonType iButtonType);
public delegate void OnButtonPressedDelegate(EX2D_Button iButton);
public delegate void OnButtonTouchedDelegate(EX2D_Button iButton);

public enum EX2D_ScrollView_Direction {
	HORIZONTAL,
	VERTICAL
}

public enum EX2D_ScrollView_ScrollType {
	Paging,
	Smooth
}

public delegate void EX2D_ScrollView_PageScrolled(EX2D_ScrollView iScrollView, int iPage);
