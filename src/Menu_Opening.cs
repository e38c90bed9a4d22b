/*
 * Drives the opening screen. Start slides in the common and world menus from the left and closes
 * this screen. In a non-release build, escape opens the debugger instead.
 */
using UnityEngine;

public class Menu_Opening : EX2D_GUIController {

    public override void Open( string animationName ) {
        base.Open( animationName );
    }

    protected override void PlayOpenAnimation( string animationName ) {
        base.PlayOpenAnimation( animationName );
        EX2D_GUITransition.ExecAnimation( gameObject, animationName );
    }

    protected override void PlayCloseAnimation( string animationName ) {
        base.PlayCloseAnimation( animationName );
        EX2D_GUITransition.ExecAnimation( gameObject, animationName );
    }

    public override void OnButtonPressed( EX2D_Button iButton ) {
        switch( iButton.name ) {
        case "Start":
            GUIManager.GetMenu<Menu_Common>().Open( "LeftIn" );
            GUIManager.GetMenu<Menu_World>().Open( "LeftIn" );
            Close( "LeftOut" );
            break;
        }
    }

    public override void OnEscape() {
        // In a release build, escape is ignored on this screen.
        if ( Property.release == true ) {
            return;
        }
        GUIManager.OpenDebugger();
        Close( "DefaultClose" );
    }
}
