/*
 * Settings screen for background music and sound effects. Each setting has an On and an Off button
 * object, and only the one matching SoundController's current flag is shown. Pressing the shown
 * button flips the flag; for music it also starts or stops the main track. Every press then
 * refreshes the buttons and saves through PlayerController.
 */
using UnityEngine;

public class Menu_Setting : EX2D_GUIController {

	public GameObject ButtonSEOn;
	public GameObject ButtonSEOff;
	public GameObject ButtonBGMOn;
	public GameObject ButtonBGMOff;

	public override void Open(string animationName) {
		base.Open(animationName);

		// Runs after base.Open so the visible buttons match the current flags.
		AssignSettingsToButton();
	}

	protected override void PlayOpenAnimation(string animationName) {
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	protected override void PlayCloseAnimation(string animationName) {
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	public void AssignSettingsToButton() {

		if(SoundController.sIsBGMEnabled) {
			ButtonBGMOn.SetActiveRecursively(true);
			ButtonBGMOff.SetActiveRecursively(false);
		} else {
			ButtonBGMOn.SetActiveRecursively(false);
			ButtonBGMOff.SetActiveRecursively(true);
		}

		if(SoundController.sIsSEEnabled) {
			ButtonSEOn.SetActiveRecursively(true);
			ButtonSEOff.SetActiveRecursively(false);
		} else {
			ButtonSEOn.SetActiveRecursively(false);
			ButtonSEOff.SetActiveRecursively(true);
		}
	}

	public override void OnButtonPressed(EX2D_Button iButton) {
		switch (iButton.name) {
		// The "BGMOff" button is the one shown while music is off, so pressing it turns music on.
		case "BGMOff":
			SoundController.sIsBGMEnabled = true;
			SoundController.PlayBGM(BGMClips.MAIN_BGM);
			break;
		case "BGMOn":
			SoundController.sIsBGMEnabled = false;
			SoundController.StopBGM();
			break;
		case "SEOff":
			SoundController.sIsSEEnabled = true;
			break;
		case "SEOn":
			SoundController.sIsSEEnabled = false;
			break;
		case "Close":
			OnEscape();
			break;
		}

		AssignSettingsToButton();
		EL_Singleton<PlayerController>.GetInstance().SaveCommit();
	}

	public override void OnEscape() {
		base.OnEscape();
	
		Close("DownOut");
		GUIManager.GetMenu<Menu_Common>().Open("DownIn");
	}
}
