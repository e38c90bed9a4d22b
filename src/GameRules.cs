/*
 * Runs one round of the game. Awake registers the single instance and caps the frame rate. Start
 * plays music, opens the opening menu, instantiates a world set and leaves input off. ResetLevel
 * clears the previous round, then reads the current stage's level set to seat characters at one or
 * two desks, each with a dish. It builds the food object from the level's cut-object mesh and
 * material, and foodAppearance tweens it into view. InGame and OutGame switch the input controller
 * on and off. ShowResult records stars, score and the cleared stage, then opens the result menu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class GameRules : MonoBehaviour {

	[HideInInspector]
	public static GameRules sInstance;
	
	public bool IsSuccess;

	/// <summary>
	/// Layout width unit. Every x position below multiplies it by pepScale.
	/// </summary>
	public float PepSizeX;
	
	/// <summary>
	/// Indexed by PlayerController.CurrentWorld in GetCharacterPrefab. World 4 picks at random from
	/// indices 0 to 3, so the list needs at least four entries.
	/// </summary>
	public List<GameObject> PepPrefab = new List<GameObject>();

	public GameObject FoodObjectPrefab;
	public GameObject BackgroundObject;

	public GameObject FirstDesk;

	public GameObject SecondDesk;
	
	/// <summary>
	/// Characters spawned for the current level. ClearLevel destroys and empties them, and
	/// ShowResult multiplies the score by their count.
	/// </summary>
	public List<GameObject> Peps = new List<GameObject>();
	
	/// <summary>
	/// Back-row offsets. From index 3 (five or six characters) or index 4 (seven or eight),
	/// characters are raised by pepYpos and pushed back by pepZpos.
	/// </summary>
	private const float pepYpos = 100.0f;
	private const float pepZpos = 200.0f;
	private const float pepScale = 0.6f;

	private static System.Random sRandom = new System.Random();

	void Awake() {
		sInstance = this;
		Application.targetFrameRate = 30;
	}
	
	// Use this for initialization
	void Start () {
		
		SoundController.PlayBGM( BGMClips.MAIN_BGM );
		GUIManager.Open<Menu_Opening>("DefaultOpen");

		DataSetList<WorldSet, Worlds>.Get(5).Instantiate();
		// Input stays disabled until InGame is called.
		OutGame();
	}	

	public void OutGame() {
		InputController.GetInstance().Disable();
	}
	public void InGame() {
		InputController.GetInstance().Enable();
	}

	
	public void ClearLevel() {
		// Turns the component off directly. Unlike InputController.Disable, this leaves the cut
		// line and the input state as they are.
		InputController.GetInstance().enabled = false;
		EL_Singleton<SplitObjectController>.GetInstance().ClearAllSplitList();
		// Destroy does not remove entries from the list, so the list is cleared separately
		// afterwards.
		foreach ( var p in Peps ) {
			Destroy(p);
		}
		Peps.Clear();
		
		// Both desks start hidden, and ResetLevel turns on the ones the new layout needs.
		FirstDesk.SetActiveRecursively(false);
		SecondDesk.SetActiveRecursively(false);
	
	}
	
	public void ResetLevel() {
		ClearLevel();
		// The stage must already be set, by SetLevel or by PlayerController.NextStage in
		// NextLevel.
		LevelSet lLevelSV = DataSetList<LevelSet, Levels>.Get(EL_Singleton<PlayerController>.GetInstance().CurrentStage);
		float firstXpos = 0;
		float secondXpos = 0;
		float rot = 0;
		
		// firstXpos is the left edge of the front row: -n*PepSizeX*pepScale + half a unit. With
		// PepSizeX 100 and four characters it is -240 + 30 = -210. A PepCount above eight matches
		// no branch, so both offsets stay 0 and both desks stay hidden.
		if (lLevelSV.PepCount <= 4) {
			firstXpos = lLevelSV.PepCount * PepSizeX * -1 * pepScale + PepSizeX * 0.5f * pepScale;
			FirstDesk.SetActiveRecursively(true);
			SecondDesk.SetActiveRecursively(false);
		}
		else if (lLevelSV.PepCount == 5) {
			// Five characters: three in front, two behind. With PepSizeX 100 the front row starts
			// at -150 and the back row at -90.
			firstXpos = 3 * PepSizeX * -1 * pepScale + PepSizeX * 0.5f * pepScale;
			secondXpos = 2 * PepSizeX * -1 * pepScale + PepSizeX * 0.5f * pepScale;
			FirstDesk.SetActiveRecursively(true);
			SecondDesk.SetActiveRecursively(true);
		}
		else if (lLevelSV.PepCount == 6) {
			firstXpos = 3 * PepSizeX * -1 * pepScale + PepSizeX * 0.5f * pepScale;
			secondXpos = 3 * PepSizeX * -1 * pepScale + PepSizeX * 0.5f * pepScale;
			FirstDesk.SetActiveRecursively(true);
			SecondDesk.SetActiveRecursively(true);
		}
		else if (lLevelSV.PepCount == 7) {
			firstXpos = 4 * PepSizeX * -1 * pepScale + PepSizeX * 0.5f * pepScale;
			secondXpos = 3 * PepSizeX * -1 * pepScale + PepSizeX * 0.5f * pepScale;
			FirstDesk.SetActiveRecursively(true);
			SecondDesk.SetActiveRecursively(true);
		}
		else if (lLevelSV.PepCount == 8) {
			firstXpos = 4 * PepSizeX * -1 * pepScale + PepSizeX * 0.5f * pepScale;
			secondXpos = 4 * PepSizeX * -1 * pepScale + PepSizeX * 0.5f * pepScale;
			FirstDesk.SetActiveRecursively(true);
			SecondDesk.SetActiveRecursively(true);
		}
		
		// Each character is spawned inactive and appears only when foodAppearance activates it.
		for (int i = 0; i < lLevelSV.PepCount; i ++ ) {
			GameObject lPepGameObject = Instantiate(GetCharacterPrefab()) as GameObject;
			lPepGameObject.SetActiveRecursively(false);
			
			Vector3 lPosition = lPepGameObject.transform.position;
			
			if (lLevelSV.PepCount <= 4) {
				// Characters are spaced two scaled units apart. With four characters and PepSizeX
				// 100: -210 + 120i + 30 gives -180, -60, 60 and 180.
				lPosition.x = firstXpos + i * PepSizeX * 2.0f * pepScale + PepSizeX * 0.5f * pepScale;
				lPepGameObject.transform.position = lPosition;
				// rot is not a rotation. It becomes the dish's local x offset below. With one
				// character no case sets it, so it stays 0.
				if (lLevelSV.PepCount == 4) {
					if ( i == 0 )	rot = 110;
					else if ( i == 1 )	rot = 30.0f;	
					else if ( i == 2 )	rot = -30.0f;	
					else if ( i == 3 )	rot = -110.0f;
				}
				else if (lLevelSV.PepCount == 3) {
					if ( i == 0 )	rot = 30;
					else if ( i == 1 )	rot = 0;	
					else if ( i == 2 )	rot = -30;	
					
				}
				else if (lLevelSV.PepCount == 2) {
					if ( i == 0 )	rot = 30;
					else if ( i == 1 )	rot = -30;	
							
				}
			}
			else if (lLevelSV.PepCount == 5 || lLevelSV.PepCount == 6) {
				// The first three go in the front row. The rest restart at secondXpos, e.g. five
				// characters give front x of -120, 0 and 120, and back x of -60 and 60.
				if (i <=2) {
					lPosition.x = firstXpos + i * PepSizeX * 2.0f * pepScale + PepSizeX * 0.5f * pepScale;
					lPepGameObject.transform.position = lPosition;	
				}
				else if (i >= 3) {
					lPosition.x = secondXpos + (i - 3) * PepSizeX * 2.0f * pepScale + PepSizeX * 0.5f * pepScale;
					lPosition.y += pepYpos;
					lPosition.z += pepZpos;
					lPepGameObject.transform.position = lPosition;
				}
				if (lLevelSV.PepCount == 5) {
					if ( i == 0 )	rot = 30;
					else if ( i == 1 )	rot = 0;	
					else if ( i == 2 )	rot = -30;	
					else if ( i == 3 )	rot = 30;
					else if ( i == 4 )	rot = -30;
				}
				else if (lLevelSV.PepCount == 6) {
					if ( i == 0 )	rot = 30;
					else if ( i == 1 )	rot = 0;	
					else if ( i == 2 )	rot = -30;	
					else if ( i == 3 )	rot = 30;
					else if ( i == 4 )	rot = 0;
					else if ( i == 5 )	rot = -30;
				}
			}
			else if (lLevelSV.PepCount >= 7) {
				// Seven or eight characters: four in front, the rest behind. The back index
				// restarts at 0 via i - 4.
				if (i <= 3) {
					lPosition.x = firstXpos + i * PepSizeX * 2.0f * pepScale + PepSizeX * 0.5f * pepScale;
					lPepGameObject.transform.position = lPosition;	
				}	
				else if (i >= 4) {
					lPosition.x = secondXpos + (i - 4) * PepSizeX * 2.0f * pepScale + PepSizeX * 0.5f * pepScale;
					lPosition.y += pepYpos;
					lPosition.z += pepZpos;
					lPepGameObject.transform.position = lPosition;
				}
				if (lLevelSV.PepCount == 7) {
					if ( i == 0 )	rot = 110;
					else if ( i == 1 )	rot = 30;	
					else if ( i == 2 )	rot = -30;	
					else if ( i == 3 )	rot = -110;
					else if ( i == 4 )	rot = 30;
					else if ( i == 5 )	rot = 0;
					else if ( i == 6 )	rot = -30;
				}
				else if (lLevelSV.PepCount == 8) {
					if ( i == 0 )	rot = 110;
					else if ( i == 1 )	rot = 30;	
					else if ( i == 2 )	rot = -30;	
					else if ( i == 3 )	rot = -110;
					else if ( i == 4 )	rot = 90;	
					else if ( i == 5 )	rot = 30;
					else if ( i == 6 )	rot = -30;
					else if ( i == 7 )	rot = -90;
				}
			}
			
	
			// The meter stays hidden, and foodAppearance hides it again after reactivating the
			// character.
			lPepGameObject.transform.GetComponent<Pep>().meter.SetActiveRecursively(false);
			lPepGameObject.transform.GetComponent<Pep>().boneAnimation.Play("base");
			
			// Each character gets its own dish, parented to it, so destroying the character in
			// ClearLevel also removes the dish.
			GameObject obj = (GameObject)Instantiate(Resources.Load("Other/DishB"));
			obj.transform.parent = lPepGameObject.transform;
			obj.transform.localScale = new Vector3(220f, 220f, 220f);
			obj.transform.localPosition = new Vector3(rot, 50f, -250f);
			obj.transform.localRotation = Quaternion.Euler(-15f, 0f, 0f);
			lPepGameObject.transform.GetComponent<Pep>().Dish = obj;
			
			Peps.Add(lPepGameObject);
		}
		
		// Mathf.Max(60, 88) always evaluates to 88.
		Camera.mainCamera.fieldOfView = Mathf.Max(60, 75 + 13);
		
		// The level's cut object is instantiated only to borrow its mesh and material. It is
		// destroyed once they are copied to the food object.
		GameObject cutObjectPrefab = (GameObject)Instantiate(lLevelSV.GetCutObject());
		GameObject foodObject;
		// The root's local position is passed as the spawn position, which Instantiate treats as
		// world space.
		foodObject = Instantiate( FoodObjectPrefab, EL_Singleton<SplitObjectController>.GetInstance().rootObjects.transform.localPosition, Quaternion.identity ) as GameObject;

		cutObjectPrefab.GetComponent<MeshFilter>().mesh.Optimize();
		// The filter and the collider are given the same mesh, so what is drawn and what raycasts
		// hit match.
		foodObject.GetComponent<MeshFilter>().mesh = cutObjectPrefab.GetComponent<MeshFilter>().mesh;
		foodObject.GetComponent<MeshCollider>().convex = false;
		foodObject.GetComponent<MeshCollider>().smoothSphereCollisions = true;

		foodObject.GetComponent<MeshCollider>().mesh = cutObjectPrefab.GetComponent<MeshFilter>().mesh;

		foodObject.renderer.material = cutObjectPrefab.renderer.material;

		Destroy(cutObjectPrefab.gameObject);
		// InputController rotates this root during a drag, so the rotation is reset before the new
		// food is parented to it.
		EL_Singleton<SplitObjectController>.GetInstance().rootObjects.transform.localRotation = Quaternion.Euler(0,0,0);
		
		foodObject.transform.parent = EL_Singleton<SplitObjectController>.GetInstance().rootObjects.transform;
		// The base scale of 300 is multiplied by the level's SplitObjectScale, e.g. 0.5 gives 150.
		foodObject.transform.localScale = new Vector3(300f, 300f, 300f);
		// The body takes part in physics but does not fall.
		foodObject.transform.rigidbody.isKinematic=false;
		foodObject.transform.rigidbody.useGravity=false;
		foodObject.transform.localScale = foodObject.transform.localScale * lLevelSV.SplitObjectScale;

		foodObject.GetComponent<SplitObject>().IsFirst = true;
		
		// The root is parked high up, and foodAppearance then tweens it down to (0, 130, -400).
		EL_Singleton<SplitObjectController>.GetInstance().rootObjects.transform.localPosition = new Vector3(0,1000,0);
		
		foodAppearance();	
	}

	/// <summary>
	/// The stage is advanced first, because ResetLevel builds whatever the current stage is.
	/// </summary>
	public void NextLevel() {
		EL_Singleton<PlayerController>.GetInstance().NextStage();
		ResetLevel();
	}
	public void SetLevel( int aLevelIndex ) {
		LevelSet lLevelSV = DataSetList<LevelSet, Levels>.Get(aLevelIndex);
		// ResetLevel builds the player's current stage.
		EL_Singleton<PlayerController>.GetInstance().CurrentStage = aLevelIndex;
		ResetLevel();
	}
	
	public void ShowResult(bool iIsCleared, int iStar, float iAccuracy) {
		// Only a better result replaces the stored star count for the stage.
		if ( iStar > EL_Singleton<PlayerController>.GetInstance().StageStars[EL_Singleton<PlayerController>.GetInstance().CurrentStage]) {
			EL_Singleton<PlayerController>.GetInstance().StageStars[EL_Singleton<PlayerController>.GetInstance().CurrentStage] = iStar;
		}

		GUIManager.GetMenu<Menu_Face>().Close("DefaultClose");
		Menu_Result lResult = GUIManager.GetMenu<Menu_Result>();
		lResult.IsCleared = iIsCleared;
		lResult.StarCount = iStar;
		// Zero is written as "0" because the "#.0" format renders 0 as ".0". For example, 0.873
		// shows as "87.3".
		if(iAccuracy == 0) {
			lResult.TextAccuracy.text = string.Format(GameString.GetString("RESULT_ACCURACY"), "0");
		} else {
			lResult.TextAccuracy.text = string.Format(GameString.GetString("RESULT_ACCURACY"), (iAccuracy*100.0f).ToString("#.0"));
		}
		
		// Score is character count × 100 × accuracy, truncated. Five characters at 0.873 give 436;
		// a failed round gives 0. It is also added to the result menu's running Score.
		int lScore = iIsCleared ? (int)(sInstance.Peps.Count * 100 * iAccuracy) : 0;
		lResult.TextScore.text = string.Format(GameString.GetString("RESULT_SCORE"), lScore);
		lResult.Score += lScore;
		lResult.TextCredit.text = GameString.GetString("CROSS") + EL_Singleton<PlayerController>.GetInstance().GetCredit().ToString();
		// LatestClearedStage only ever moves forward.
		if (iIsCleared && EL_Singleton<PlayerController>.GetInstance().CurrentStage > EL_Singleton<PlayerController>.GetInstance().LatestClearedStage) {
			EL_Singleton<PlayerController>.GetInstance().LatestClearedStage = EL_Singleton<PlayerController>.GetInstance().CurrentStage;
		}
		lResult.Open("DownIn");
	}


	/// <summary>
	/// Compares the split controller's list count with PepCount from the level returned by the
	/// parameterless Get. It returns true once the count reaches that number.
	/// </summary>
	public bool IsAllCut() {
		LevelSet lSetting = DataSetList<LevelSet, Levels>.Get();
		if (EL_Singleton<SplitObjectController>.GetInstance().SplitObjectList.Count >= lSetting.PepCount) {
			return true;
		}
		return false;
	}
	
		
	public GameObject GetCharacterPrefab()
	{
		GameObject lPrefab;
		if(EL_Singleton<PlayerController>.GetInstance().CurrentWorld == 4){
			// Random.Next's upper bound is exclusive, so n is 0 to 3.
			int n=sRandom.Next(0,4);

			lPrefab=PepPrefab[n];
		}
		else{
			lPrefab = PepPrefab[EL_Singleton<PlayerController>.GetInstance().CurrentWorld];
		}
		return lPrefab;
	}
	
	/// <summary>
	/// Activates every character and keeps its meter hidden. It then moves the food root to (0,
	/// 130, -400) over 2 s after a 0.5 s delay. The animationHelper gets rotateFood on each update
	/// and openUI at the end.
	/// </summary>
	public void foodAppearance() {
		foreach ( var pepObj in Peps )
		{
			pepObj.SetActiveRecursively(true);
			pepObj.transform.GetComponent<Pep>().meter.SetActiveRecursively(false);			
		}
		
		Hashtable em = iTween.Hash(
			"position",new Vector3(0,130,-400),
			"time",2f,
			"delay",0.5f,
			"oncomplete","openUI",
			"oncompletetarget",EL_Singleton<SplitObjectController>.GetInstance().animationHelper,
			"onupdate","rotateFood",
			"onupdatetarget",EL_Singleton<SplitObjectController>.GetInstance().animationHelper
			);
		
		
		iTween.MoveTo(EL_Singleton<SplitObjectController>.GetInstance().rootObjects,em);
	}
}
