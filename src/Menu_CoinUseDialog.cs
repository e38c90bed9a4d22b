/*
 * Dialog that pops in with an overshooting scale tween and, once closed, re-enables whichever of
 * the common, stage and result menus are still active.
 */
using UnityEngine;

public class Menu_CoinUseDialog : EX2D_Dialog
{
	public exSpriteFont CreditPrev, CreditNext;
	protected override void PlayOpenAnimation( string animationName )
	{
		// Reports opened immediately; the scale-up from zero then runs for 0.2 seconds.
		OnOpened ();
		transform.localScale = Vector3.zero;
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.one,
			"easetype", iTween.EaseType.easeOutBack,
			"time", 0.2f
			));
	}
	public override void OnEscape()
	{
		Debug.Log ("ONESCAPE");
		transform.localScale = Vector3.one;
		// Scaling from one to one changes nothing visible; the tween only delays the Close call
		// with "None" by 0.2 seconds.
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.one,
			"easetype", iTween.EaseType.easeOutBack,
			"time", 0.2f, 
			"oncomplete","Close",
			"oncompletetarget", gameObject,
			"oncompleteparams", "None"
			));
	}
	public override void OnClosed()
	{
		base.OnClosed ();
		if(GUIManager.GetMenu<Menu_Common>().gameObject.active)
			GUIManager.GetMenu<Menu_Common>().ControllerEnabled = true;
		if(GUIManager.GetMenu<Menu_Stage>().gameObject.active)
			GUIManager.GetMenu<Menu_Stage>().ControllerEnabled = true;
		if(GUIManager.GetMenu<Menu_Result>().gameObject.active)
			GUIManager.GetMenu<Menu_Result>().ControllerEnabled = true;
	}
}
