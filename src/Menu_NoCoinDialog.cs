/*
 * Drives the out-of-credit dialog: it pops in with a scale tween and, on escape, closes through a
 * tween completion callback. When it closes, it turns controller input back on for whichever of
 * the common, stage or result menus is still active. These are the menus that may have disabled
 * their input before opening it.
 */
using UnityEngine;

public class Menu_NoCoinDialog : EX2D_Dialog {
    protected override void PlayOpenAnimation( string animationName ) {
        // OnOpened is called before the tween starts, so the dialog is treated as open while it is
        // still growing from scale zero.
        OnOpened();
        transform.localScale = Vector3.zero;
        iTween.ScaleTo( gameObject, iTween.Hash( 
            "scale",      Vector3.one, 
            "easetype",   iTween.EaseType.easeOutBack,
            "time",       0.2f
        ));
    }

    public override void OnEscape(){
        Debug.Log("ONESCAPE");
        transform.localScale = Vector3.one;
        // The tween's oncomplete calls Close on this GameObject with "None" as the animation name.
        iTween.ScaleTo( gameObject, iTween.Hash( 
            "scale",        Vector3.one,
            "easetype",     iTween.EaseType.easeOutBack,
            "time",         0.2f,
            "oncomplete",   "Close", 
            "oncompletetarget", this.gameObject, 
            "oncompleteparams", "None"
        ));        
    }

    public override void OnClosed()
    {
        base.OnClosed();
        // Each menu is re-enabled only if its GameObject is active, so menus that are hidden keep
        // their current input state.
        if (GUIManager.GetMenu<Menu_Common>().gameObject.active == true) 
        {
            GUIManager.GetMenu<Menu_Common>().ControllerEnabled = true;
        }
        if (GUIManager.GetMenu<Menu_Stage>().gameObject.active == true) 
        {
            GUIManager.GetMenu<Menu_Stage>().ControllerEnabled = true;
        }
        if (GUIManager.GetMenu<Menu_Result>().gameObject.active == true) 
        {
            GUIManager.GetMenu<Menu_Result>().ControllerEnabled = true;
        }
    }
}
