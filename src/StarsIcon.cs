/*
 * Shows a row of star sprites. HideStars shrinks and hides them all, and ResetStars restores them.
 * SetStars gives the first count stars frame 0 of StarClips; the rest get frame 1, or are hidden
 * when IsAnimate is set.
 */
using UnityEngine;

public class StarsIcon : MonoBehaviour {

	public exSprite[] Stars;
	
	public exSpriteAnimClip StarClips;
	
	public int DefaultStarCount;
	
	public bool IsAnimate;

	private exSprite[] mBgStars;

	public void HideStars() {
		for (int i = 0; i < Stars.Length;i ++ ) {
			Stars[i].transform.localScale = Vector3.zero;
			Stars[i].gameObject.active = false;
		}
	}
	
	public void ResetStars() {
		for (int i = 0; i < Stars.Length;i ++ ) {
			Stars[i].transform.localScale = Vector3.one;
			Stars[i].gameObject.active = true;
		}
	}
	public void SetStars(int count) {
		for (int i = 0; i < Stars.Length;i ++ ) {
			Stars[i].gameObject.active = true;
			if (i < count) {
				Stars[i].SetSprite(StarClips.frameInfos[0].atlas,StarClips.frameInfos[0].index, false);
				if (IsAnimate) {
					Stars[i].transform.localScale = Vector3.zero;
					// Filled stars pop in one after another: with count 3 the delays are 0, 0.3
					// and 0.6 s.
					iTween.ScaleTo(Stars[i].gameObject,iTween.Hash("scale",Vector3.one * 1f,"time",0.5f,"delay",0.3f * i,"easetype",iTween.EaseType.easeOutBack));
				}
			}
			else {
				if (IsAnimate) {
					// When animating, unfilled stars are hidden instead of showing the empty
					// frame.
					Stars[i].gameObject.active = false;
				}
				else {
					Stars[i].SetSprite(StarClips.frameInfos[1].atlas,StarClips.frameInfos[1].index, false);
				}
			}
		}
	}
}
