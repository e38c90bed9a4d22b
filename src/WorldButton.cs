/*
 * Sets up one button on the world selection screen. A locked world shows the "worldselectclose"
 * sprite with its collider off. An unlocked world shows the sprite named after its one-based index
 * and can be clicked. Both text labels show only when unlocked, and the star label reads earned
 * stars out of 192. PlayScaling and StopScaling start and end a scaling animation.
 */
using UnityEngine;

public class WorldButton : MonoBehaviour {

	public exSpriteFont WorldName;
	
	public exSpriteFont LabelStarCount;
	
	public bool IsLocked;
	
	public int WorldIndex;
	
	public Animation ScalingAnimation;

	private bool isScaling;

	public void Start() {
		transform.name = transform.name.Replace( "(Clone)", string.Empty );
	}
	public void SetState(int iWorldIndex) {
		if (IsLocked) {
			collider.enabled = false;
			var sprite = gameObject.GetComponent<exSprite>();
			if ( sprite != null ) {
				var indexClose = sprite.atlas.GetIndexByName("worldselectclose");
				sprite.SetSprite(sprite.atlas,indexClose,false);
				sprite.Commit(); 
			}
		}
		else {
			collider.enabled = true;
			var sprite = gameObject.GetComponent<exSprite>();
			if ( sprite != null ) {
				// World index 0 uses the sprite "worldselect1".
				int index = sprite.atlas.GetIndexByName("worldselect" + (iWorldIndex+1).ToString());
				sprite.SetSprite(sprite.atlas,index,false);
				sprite.Commit(); 
			}
		}
		WorldIndex = iWorldIndex;
		
		LabelStarCount.text = EL_Singleton<PlayerController>.GetInstance().GetWorldStar(iWorldIndex) + "/192";
		
		WorldName.enabled = !IsLocked;
		LabelStarCount.enabled = !IsLocked;
	}
	
	public void PlayScaling() {
		isScaling = true;
		ScalingAnimation.Play();
		
	}
	
	public void StopScaling() {
		// Acts only if PlayScaling was called and the animation is still playing, then restores
		// the scale to 1.
		if ( !isScaling || !ScalingAnimation.isPlaying )
			return;
		ScalingAnimation.Stop();
		
		gameObject.transform.localScale = new Vector3(1,1,1);
	}
}
