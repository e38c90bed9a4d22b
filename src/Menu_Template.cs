/*
 * Skeleton controller that forwards every override to the base class and handles no buttons.
 */
using UnityEngine;

public class Menu_Template : EX2D_GUIController
{
	public override void Open( string animationName )
	{	
		base.Open( animationName );
	}
	public override void Close( string animationName )
	{
        base.Close(animationName);
	}
    protected override void AssignLocalizedStrings()
    {		
    }
    protected override void PlayOpenAnimation( string animationName )
    {
        base.PlayOpenAnimation( animationName );
        // Opening snaps the panel to its parent's origin; only the "Default" animation reports
        // opened immediately from here.
        gameObject.transform.localPosition = Vector3.zero;
        if(animationName.Equals("Default"))
        {
            OnOpened();
        }
    }
	public override void OnOpened()
    {
        base.OnOpened();
    }
    protected override void PlayCloseAnimation( string animationName )
    {
        base.PlayCloseAnimation( animationName );
    }
    public override void OnClosed()
    {
        base.OnClosed();
    }
    public override void OnButtonPressed(EX2D_Button iButton)
    {
        switch(iButton.name)
        {
        // No button is handled; cases are matched on the button's object name.
        default: 
            break;
        }
    }
}
