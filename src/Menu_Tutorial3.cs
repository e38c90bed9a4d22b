/*
 * Tutorial panel that calls OnOpened immediately and grows from zero scale over 0.2 seconds. On
 * escape, a 0.2-second tween ends by calling Close with "None" on this object.
 */
using UnityEngine;

public class Menu_Tutorial3 : EX2D_Dialog {

	protected override void PlayOpenAnimation(string animationName) {
		OnOpened();
		this.transform.localScale = Vector3.zero;

		// パネル位置用の調整
		this.transform.localPosition = new Vector3(0, -120, 0);


		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.easeOutBack, "time", 0.2f));
	}

	public override void OnEscape() {
		base.OnEscape();
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.easeOutBack, "time", 0.2f
			, "oncomplete", "Close", "oncompletetarget", gameObject, "oncompleteparams", "None"));
		
	}
}
