/*
 * Shows one stage on the selection screen. SetState sets the lock image, the stars, a one-based
 * number label and a sprite picked by the level's cut-object resource name.
 */
using UnityEngine;

public class StageButton : MonoBehaviour {

	public exSpriteFont LabelStageName;

	public exSprite Image;

	public ToggleImage Lock;

	public bool IsLocked;

	public int StageIndex;

	public void Start() {
		// Removes "(Clone)" so the instance's name matches its prefab's name.
		transform.name = transform.name.Replace( "(Clone)", string.Empty );
	}

	public void SetState(bool iIsLocked, int iStarCount, int iStageIndex) {
		IsLocked = iIsLocked;
		if (IsLocked) {
			Image.gameObject.active = false;
			// Lock frame 0 is shown while locked and frame 1 once unlocked.
			Lock.SetIndex(0);
			GetComponent<StarsIcon>().HideStars();
		}
		else {
			Lock.SetIndex(1);
			Image.gameObject.active = true;			
			GetComponent<StarsIcon>().ResetStars();
			GetComponent<StarsIcon>().SetStars(iStarCount);
		}
		StageIndex = iStageIndex;
		
		// Stage index 0 is labelled "1".
		LabelStageName.text = (iStageIndex + 1).ToString();
		
		SetImageAtlas(DataSetList<LevelSet, Levels>.Get(iStageIndex).GetCutObjectResourceName());
		
	}
	public void SetImageAtlas(string keyName){
			// The sprite is looked up by name in the atlas the image already uses.
			int index = Image.atlas.GetIndexByName(keyName);
			Image.SetSprite(Image.atlas,index,false);
	}
}
