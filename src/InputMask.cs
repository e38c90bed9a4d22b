/*
 * Fades two side sprites in and out around a rotate gesture. Show activates them and tweens their
 * colour from transparent black to opaque white over 0.3 s. Hide tweens back and deactivates the
 * object when the tween completes. OnColorUpdate applies each tweened colour and commits both
 * sprites. Initialize starts everything hidden.
 */
using UnityEngine;

public class InputMask : EL_Singleton<InputMask>
{
	protected override void Initialize ()
	{
		LeftRoll.enabled = false;
		RightRoll.enabled = false;
		gameObject.active = false;
	}
	
	public void Show()
	{
		gameObject.active = true;
		LeftRoll.enabled = true;
		RightRoll.enabled = true;
		iTween.ValueTo(gameObject,iTween.Hash
		("from", new Color(0,0,0,0),
			"to",new Color(1,1,1,1),
			"onupdate","OnColorUpdate",
			"time",0.3f)
		);
	}
	
	public void Hide()
	{
		// The object is activated first so the fade-out can run; OnColorComplete deactivates it
		// afterwards.
		gameObject.active = true;
		LeftRoll.enabled = true;
		RightRoll.enabled = true;
		iTween.ValueTo(gameObject,iTween.Hash
		("from", new Color(1,1,1,1),
			"to",new Color(0,0,0,0),
			"onupdate","OnColorUpdate","oncomplete","OnColorComplete",
			"time",0.3f)
		);
	}
	
	public void OnColorUpdate(Color iColor) {
		LeftRoll.color = iColor;
		RightRoll.color = iColor;
		// The colour change is pushed to the sprite through Commit.
		LeftRoll.Commit();
		RightRoll.Commit();
	}
	
	public void OnColorComplete() {
		gameObject.active = false;
	}
	
	public exSprite LeftRoll;
	
	public exSprite RightRoll;
}
