/*
 * Prepares the intro caption for the current stage. The item name comes from the string table
 * keyed by the cut-object resource name, and a number image is picked by character count. The
 * listed sprites are made transparent, then the title slides up 220 units after 1.5 s.
 */
using UnityEngine;

public class StartTitle : MonoBehaviour {

	public exSpriteFont ItemCaption;

	public exSprite NumberCaption;

	public exSprite[] SpritesToOpaque;

	public void SetState()
	{
		var lSetting = DataSetList<LevelSet, Levels>.Get(EL_Singleton<PlayerController>.GetInstance().CurrentStage);
		ItemCaption.text = GameString.GetString(lSetting.GetCutObjectResourceName());
		// Frames are zero-based, so three characters show frame 2.
		NumberCaption.GetComponent<ToggleImage>().SetIndex(lSetting.PepCount - 1);
		
		foreach ( var sprite in SpritesToOpaque ) {
			var color = sprite.color;
			color.a = 0f;
			sprite.color = color;
		}
		
		// MoveBy moves relative to the current position, so the position is reset first to make
		// repeated calls start in the same place.
		this.gameObject.transform.localPosition = -Vector3.forward;
		
		iTween.MoveBy(gameObject, iTween.Hash(
			"amount", Vector3.up * 220f,
			"delay", 1.5f,
			"time", 0.5f));
	}
}
