/*
 * Runs a spinning prize wheel. Open resets the spin speed and starts a looping drum sound, and
 * Update slows the board each frame until it halts. The board's final z angle picks a medal count,
 * which is shown in an OK dialog while the drum stops and a cymbal plays. IsStop holds off further
 * spinning and result handling until OK adds the medals and closes the menu.
 */
using UnityEngine;

public class Menu_Roulette : EX2D_GUIController
{



	/// <summary>
	/// Multiplier on RotateSpeed. Open sets it back to 50, and Update lowers it toward zero.
	/// </summary>
	public float RotateRate = 50.0f;
	public const float RotateSpeed = -100.0f;

	public GameObject RouletteBoard = null;

	/// <summary>
	/// True while a result waits in the dialog; Update does nothing then.
	/// </summary>
	public bool IsStop;

	public override void Open(string animationName) {
		base.Open(animationName);
		IsStop = false;
		RotateRate = 50.0f;
		SoundController.PlayLoopSE(SEClips.DRUM_LOOP);

	}

	public override void Close(string animationName) {
		base.Close(animationName);
	}

	protected override void AssignLocalizedStrings() {
	}

	protected override void PlayOpenAnimation(string animationName) {
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	public override void OnOpened() {
		base.OnOpened();
	}

	protected override void PlayCloseAnimation(string animationName) {
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	public override void OnClosed() {
		base.OnClosed();
	}

	private void Update() {

		if(!IsStop) {
			// Drops by 0.3 each frame and is set to exactly 0 once it is no longer positive, which
			// the equality check below depends on. From 50, the stop comes after roughly 170
			// frames.
			RotateRate = RotateRate > 0.0f ? RotateRate-0.3f : 0.0f;
			RotateRoulette();

			if(RotateRate == 0.0f) {
			
				int getMedal = 0;
				// eulerAngles.z lies in [0, 360), so one range always matches. For example, a stop
				// at z = 325 gives 50 medals and z = 100 gives 10.
				if(RouletteBoard.transform.eulerAngles.z >= 0.0f && RouletteBoard.transform.eulerAngles.z < 89.0f) {
					getMedal = 3;
				} else if(RouletteBoard.transform.eulerAngles.z >= 89.0f && RouletteBoard.transform.eulerAngles.z < 161.0f) {
					getMedal = 10;
				} else if(RouletteBoard.transform.eulerAngles.z >= 161.0f && RouletteBoard.transform.eulerAngles.z < 233.0f) {
					getMedal = 5;
				} else if(RouletteBoard.transform.eulerAngles.z >= 233.0f && RouletteBoard.transform.eulerAngles.z < 269.0f) {
					getMedal = 10;
				} else if(RouletteBoard.transform.eulerAngles.z >= 269.0f && RouletteBoard.transform.eulerAngles.z < 322.0f) {
					getMedal = 5;
				} else if(RouletteBoard.transform.eulerAngles.z >= 322.0f && RouletteBoard.transform.eulerAngles.z < 333.0f) {
					getMedal = 50;
				} else if(RouletteBoard.transform.eulerAngles.z >= 333.0f && RouletteBoard.transform.eulerAngles.z < 360.0f) {
					getMedal = 30;
				}
				string description = string.Format(GameString.GetString("LOGIN_BONUS_FORMAT"), getMedal);
				EX2D_Dialog dg = GUIManager.GetMenu<Menu_Dialog>().OpenDialog("Default", description ,EX2D_DialogType.OK);
				
				// Runs later, when the player answers; getMedal is captured by the closure.
				dg.CallBack = delegate(EX2D_DialogButtonType buttonType) {
					if(buttonType == EX2D_DialogButtonType.OK) {
						if(getMedal > 0) {
							AddMedal(getMedal);
						}
						IsStop = false;
						GUIManager.GetMenu<Menu_Roulette>().Close("None");
					}
				};

				SoundController.StopLoopSE();
				SoundController.PlaySE(SEClips.CYMBAL);
				IsStop = true;
			}
		}
	}

	public override void OnButtonPressed(EX2D_Button iButton) {

		switch (iButton.name)
		{
			case "Pause":
				break;
		}
	}

	public void RotateRoulette() {
		this.RouletteBoard.transform.Rotate( Vector3.forward * Time.deltaTime * RotateSpeed * RotateRate);
	}

	public void AddMedal(int number) {
		EL_Singleton<PlayerController>.GetInstance().AddLoginReward(number);
	}
	
}
