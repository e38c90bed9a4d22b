/*
 * Tutorial dialog that reports itself opened at once, then pops in from zero scale over 0.2
 * seconds at a fixed position. On escape, a 0.2-second tween to full scale acts as a delay. Its
 * completion calls ExecOnEscape, which advances the tutorial step, resumes the game, sets up that
 * step's objects and closes.
 */
using UnityEngine;

public class Menu_Tutorial1 : EX2D_Dialog {

	protected override void PlayOpenAnimation(string animationName) {
		OnOpened();
		this.transform.localScale = Vector3.zero;

		
		// ドローン用の調整
		this.transform.localPosition = new Vector3(0,-200,0);

		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.easeOutBack, "time", 0.2f));
	}

		public override void OnEscape() {
			base.OnEscape();
			iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.easeOutBack, "time", 0.2f, "oncomplete",
			"ExecOnEscape", "oncompletetarget", gameObject));

		}

		public void ExecOnEscape() {
			// The step must advance before setObjects reads it.
			EL_Singleton<TutorialController>.GetInstance().tutorialStep ++;

			GameRules.sInstance.InGame();
			EL_Singleton<TutorialController>.GetInstance().setObjects(EL_Singleton<TutorialController>.GetInstance().tutorialStep);


			Close("None");
		}







}
