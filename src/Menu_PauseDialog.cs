/*
 * Drives the pause dialog. It pops in with a scale tween, and on escape it resumes the game
 * through GameRules and closes after a short tween. IsOnEscape is set after Open and cleared after
 * Close, so escape acts only while the dialog is open.
 */
using UnityEngine;

public class Menu_PauseDialog : EX2D_Dialog {

    /// <summary>
    /// Set true by Open and false by Close. OnEscape checks it so that escape is ignored after the
    /// dialog has closed.
    /// </summary>
    public bool IsOnEscape = false;

    protected override void PlayOpenAnimation( string animationName ) {
        OnOpened();
        transform.localScale = Vector3.zero;
        iTween.ScaleTo( gameObject, iTween.Hash( 
            "scale",      Vector3.one, 
            "easetype",   iTween.EaseType.easeOutBack,
            "time",       0.2f
        ));
    }

    public override void OnEscape()
    {
        base.OnEscape();
        // Escape resumes the game only when the tutorial status is true. Otherwise, it does
        // nothing beyond the base handling.
        if (EL_Singleton<PlayerController>.GetInstance().GetTutorialStatus()){
            if (IsOnEscape == true)
            {
                GameRules.sInstance.InGame();
                // The tween's oncomplete calls Close with "None" once the 0.15-second tween ends.
                iTween.ScaleTo( gameObject, iTween.Hash( 
                               "scale",        Vector3.one,
                               "easetype",     iTween.EaseType.easeOutBack,
                               "time",         0.15f,
                               "oncomplete",   "Close", 
                               "oncompletetarget", this.gameObject, 
                               "oncompleteparams", "None"
                               ));  
            }
        }
    }

    public override void Open( string animationName ) {
        base.Open( animationName );
        IsOnEscape = true;
    }

    public override void Close(string animationName)
    {
        base.Close(animationName);
        IsOnEscape = false;
    }
}
