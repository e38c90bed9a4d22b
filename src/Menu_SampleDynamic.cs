/*
 * A bare menu controller: opening snaps it to the local origin. An open or close named "Default"
 * completes immediately through OnOpened or OnClosed, and any other name relies on the base class
 * to finish the transition.
 */
using UnityEngine;

public class Menu_SampleDynamic : EX2D_GUIController {

	public override void Open(string animationName)
	{
		base.Open(animationName);
	}

	public override void Close(string animationName)
	{
		base.Close(animationName);
	}

	protected override void AssignLocalizedStrings()
	{
	}

	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		gameObject.transform.localPosition = Vector3.zero;
		if (animationName.Equals("Default"))
		{
			OnOpened();
		}
	}

	public override void OnOpened()
	{
		base.OnOpened();
	}

	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		// A "Default" close finishes at once.
		if (animationName.Equals("Default"))
		{
			OnClosed();
		}
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch (iButton.name)
		{
			case "Yahoo":
				break;
		}
	}

}
