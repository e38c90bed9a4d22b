using UnityEngine;

/// <summary>
/// Dialogs can be made from EX2D_Dialog base class
/// </summary>
public class EX2D_Dialog : EX2D_GUIController {

	/// <summary>
	/// Reference to GUI Button objects
	/// </summary>
	public EX2D_Button ButtonOK;
	public EX2D_Button ButtonYes;
	public EX2D_Button ButtonNo;
	
	/// <summary>
	/// Description Sprite font. Shows your message to the user
	/// </summary>
	public exSpriteFont Description;

	/// <summary>
	/// Callback which is called when button is pressed
	/// </summary>
	public EX2D_DialogCallback CallBack;

	/// <summary>
	/// Opens the dialog
	/// </summary>
	/// <param name="animationName">Animation name of how you want the dialog to open</param>
	/// <param name="Message">Message to show in the dialog</param>
	/// <param name="DialogType">Dialog type: "OK" or yes/no
	/// </param>
	public EX2D_Dialog OpenDialog(string animationName, string Message, EX2D_DialogType DialogType) {
		// The controller is enabled before Open so that input is processed even when the open
		// animation is not "None".
		ControllerEnabled = true;
		Open(animationName);

		Description.text = Message;

		// With NONE the button visibility is left as it was from the previous call.
		if(DialogType == EX2D_DialogType.OK) {
			ButtonOK.gameObject.SetActiveRecursively(true);
			ButtonYes.gameObject.SetActiveRecursively(false);
			ButtonNo.gameObject.SetActiveRecursively(false);
		} else if(DialogType == EX2D_DialogType.YES_NO) {
			ButtonOK.gameObject.SetActiveRecursively(false);
			ButtonYes.gameObject.SetActiveRecursively(true);
			ButtonNo.gameObject.SetActiveRecursively(true);
		} else if(DialogType == EX2D_DialogType.NONE) {
		}
		return this;
	}

	/// <summary>
	/// Called when a button is pressed. Closes this dialog and calls the "CallBack" method
	/// </summary>
	public override void OnButtonPressed(EX2D_Button iButton) {
		EX2D_DialogButtonType lDialogType = EX2D_DialogButtonType.NONE;
		if(iButton == ButtonOK) {
			lDialogType = EX2D_DialogButtonType.OK;
		} else if(iButton == ButtonYes) {
			lDialogType = EX2D_DialogButtonType.YES;
		} else if(iButton == ButtonNo) {
			lDialogType = EX2D_DialogButtonType.NO;
		}

		if(lDialogType != EX2D_DialogButtonType.NONE) {
			if(CallBack != null) {
				CallBack(lDialogType);
			}
		}

		//When pressing a button lets close this dialog.
		Close("None");
	}
}
