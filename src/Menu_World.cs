/*
 * World select screen. Open locks every world button past the one holding the next stage to play.
 * Pressing a world button loads that world's data, makes it current and moves to Menu_Stage. A
 * world flagged by SetNewWorldUnlocked gets a sound and a scaling button on the next OnOpened,
 * until a world is chosen. OnOpened also opens the login roulette when the tutorial status and the
 * roulette check both hold.
 */
using UnityEngine;
public class Menu_World : EX2D_GUIController {

	public WorldButton[] WorldButtons;

	private bool hasUnlockedWorld;
	private int unlockedWorldID;

	public override void Open(string animationName) {

		base.Open(animationName);

		// World holding the next stage. For example, LatestClearedStage 127 gives 128 / 64 = 2, so
		// buttons 0 to 2 are unlocked.
		int currentWorld = (EL_Singleton<PlayerController>.GetInstance().LatestClearedStage+1)/64;

		int index = 0;

		foreach(WorldButton o in WorldButtons) {
			o.IsLocked = index > currentWorld;
			o.SetState(index);
			index++;
		}
       
	}

	protected override bool OnTouchMoved(Vector3 aDeltaPosition) {
		return base.OnTouchMoved(aDeltaPosition);
	}

	protected override void PlayOpenAnimation(string animationName) {
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	public override void OnOpened() {
		base.OnOpened();

		if(EL_Singleton<PlayerController>.GetInstance().GetTutorialStatus() && EL_Singleton<PlayerController>.GetInstance().IsLoginRoulette()) {
			GUIManager.GetMenu<Menu_Roulette>().Open("DownIn");
		}

		if(this.hasUnlockedWorld) {
			SoundController.PlaySE(SEClips.NEW_WORLD_1);
		
			WorldButtons[this.unlockedWorldID].PlayScaling();
		}
	}

	protected override void PlayCloseAnimation(string animationName) {
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	public override void OnClosed() {
		base.OnClosed();
	}

	public override void OnButtonPressed(EX2D_Button iButton) {
		if(iButton.name.StartsWith("World")) {
			// Button names are one-based, so "World3" gives world index 2.
			int id = int.Parse(iButton.name.Replace("World", string.Empty))-1;
			DataSetList<WorldSet, Worlds>.Get(id).Instantiate();
			EL_Singleton<PlayerController>.GetInstance().CurrentWorld = id;

			GUIManager.GetMenu<Menu_Stage>().Open("LeftIn");

			// Choosing any world ends the highlight for the flagged one.
			if(this.hasUnlockedWorld) {
				for(int i = 0;i < this.WorldButtons.Length;i ++) {
					this.WorldButtons[i].StopScaling();
				}
				this.hasUnlockedWorld = false;
				this.unlockedWorldID = -1;

			}

			Close("LeftOut");
		} else {
			switch(iButton.name) {
			case "Close":
				OnEscape();
				break;
			}
		}
	}

	public override void OnEscape() {
		GUIManager.GetMenu<Menu_Opening>().Open("RightIn");
		Close("RightOut");
		base.OnEscape();
	}

	public void SetNewWorldUnlocked(int worldID) {

		// Ids outside 0 to 4 are ignored.
		if(worldID < 0 || worldID > 4) {
			return;
		}

		this.hasUnlockedWorld = true;
		this.unlockedWorldID = worldID;
	}

}
