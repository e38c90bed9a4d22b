/*
 * Generic dialog that reports opened at once and then pops in by scaling from zero to full size
 * over 0.2 seconds.
 */
using UnityEngine;

public class Menu_Dialog : EX2D_Dialog 
{
    protected override void PlayOpenAnimation(string animationName)
    {
		OnOpened ();
		transform.localScale = Vector3.zero;
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.one,
			"easetype", iTween.EaseType.easeOutBack,
			"time", 0.2f
			));
    }
}
