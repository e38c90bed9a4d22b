/*
 * Turns a GUI object into a clickable button for an EX2D_GUIController. Start looks up the
 * controller on CallBackClass and keeps its OnButtonPressed and OnButtonTouched as delegates. The
 * controller's CheckTouch calls OnTouchBeganCallBack when a press starts on this button and
 * OnButtonPressedCallBack when the press is released on it. Both callbacks pass this button back
 * to the controller, unless ButtonEnable is false. Disable and Enable change how the button looks
 * and whether raycasts can hit it, but they do not change ButtonEnable.
 */
using UnityEngine;

public class EX2D_Button : MonoBehaviour {

    public SEClips ClickSoundName = SEClips.CLICK;
    public bool UseClickSound = true;
    public bool ButtonEnable = true;

    public GameObject CallBackClass;
    private OnButtonPressedDelegate MethodDelegate;
    private OnButtonTouchedDelegate OnTouchedDelegate;

    public Object PayloadObject;

    public string AliasName;
    public int id;

    /// <summary>
    /// CallBackClass must carry an EX2D_GUIController component. When CallBackClass is null, both
    /// delegates stay null and the callbacks only play the click sound.
    /// </summary>
    void Start() {
        if(CallBackClass != null) {
            MethodDelegate = CallBackClass.GetComponent<EX2D_GUIController>().OnButtonPressed;
            OnTouchedDelegate = CallBackClass.GetComponent<EX2D_GUIController>().OnButtonTouched;
        }
    }
	/// <summary>
	/// Sets alpha to 0.5 on every exSprite and on both gradient colours of every exSpriteFont on
	/// this object and its children.
	/// </summary>
	public void Disable()
	{
		exSprite[] exSprites = GetComponentsInChildren<exSprite>();
		for(int i = 0; i < exSprites.Length; ++i)
		{
			Color tmpColor = exSprites[i].GetComponent<exSprite>().color;
			tmpColor.a = 0.5f;
			exSprites[i].GetComponent<exSprite>().color = tmpColor;
		}
		exSpriteFont[] exFonts = GetComponentsInChildren<exSpriteFont>();
		for(int i = 0; i < exFonts.Length; ++i)
		{
			Color tmpTopColor = exFonts[i].GetComponent<exSpriteFont>().topColor;
			Color tmpBotColor = exFonts[i].GetComponent<exSpriteFont>().botColor;
			tmpTopColor.a = 0.5f;
			tmpBotColor.a = 0.5f;
			exFonts[i].GetComponent<exSpriteFont>().topColor = tmpTopColor;
			exFonts[i].GetComponent<exSpriteFont>().botColor = tmpBotColor;
		}
		// With the collider off, the controller's Physics.Raycast cannot find this button, so
		// neither callback fires.
		this.collider.enabled = false;
	}
	/// <summary>
	/// Alpha is set to exactly 1, not restored to what it was before Disable.
	/// </summary>
	public void Enable()
	{
		exSprite[] exSprites = GetComponentsInChildren<exSprite>();
		for(int i = 0; i < exSprites.Length; ++i)
		{
			Color tmpColor = exSprites[i].GetComponent<exSprite>().color;
			tmpColor.a = 1.0f;
			exSprites[i].GetComponent<exSprite>().color = tmpColor;
		}
		exSpriteFont[] exFonts = GetComponentsInChildren<exSpriteFont>();
		for(int i = 0; i < exFonts.Length; ++i)
		{
			Color tmpTopColor = exFonts[i].GetComponent<exSpriteFont>().topColor;
			Color tmpBotColor = exFonts[i].GetComponent<exSpriteFont>().botColor;
			tmpTopColor.a = 1.0f;
			tmpBotColor.a = 1.0f;
			exFonts[i].GetComponent<exSpriteFont>().topColor = tmpTopColor;
			exFonts[i].GetComponent<exSpriteFont>().botColor = tmpBotColor;
		}
		this.collider.enabled = true;
	}
    public void OnButtonPressedCallBack() {
        if(!ButtonEnable) {
            return;
        }

        // Casting the enum to int lets a negative value mean "no sound" even when UseClickSound is
        // true.
        if(UseClickSound && (int)ClickSoundName > -1) {
            SoundController.PlaySE(ClickSoundName);
        }

        if(MethodDelegate != null) {
            MethodDelegate(this);
        }
    }
    /// <summary>
    /// Runs on the frame the press begins, before the controller knows whether the release will
    /// land on the same button.
    /// </summary>
    public void OnTouchBeganCallBack() {
        if(!ButtonEnable) {
            return;
        }

        if(OnTouchedDelegate != null) {
            OnTouchedDelegate(this);
        }
    }
}
