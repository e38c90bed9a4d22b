/*
 * Switches the object's exSprite between frames of ToggleClip, and Index records the frame shown.
 */
using UnityEngine;

public class ToggleImage : MonoBehaviour {

	public int Index;
	
	public exSpriteAnimClip ToggleClip;

	public void Toggle() {
		// Any Index other than 0 toggles to 0.
		if (Index == 0) {
			Index = 1;
		}
		else {
			Index = 0;
		}
		SetIndex(Index);
	}
	public void SetIndex(int iIndex) {
		this.GetComponent<exSprite>().SetSprite(ToggleClip.frameInfos[iIndex].atlas
			,ToggleClip.frameInfos[iIndex].index,
			false
		);
		Index = iIndex;
	}
}
