/*
 * Keeps the list of live cut pieces, ends cutting and scores it. Pieces add themselves through
 * AddSplitList. Once the count reaches the level's PepCount, FinishAndSurve disables input and
 * turns volumes into shares of the total. It grades the gap between the largest and smallest share
 * against the DifficultyLevel thresholds and tweens the pieces, left to right, to the Peps'
 * dishes. SurveFinished then sets CurrentSuccess, CurrentStar and IsZero and the Peps' reactions,
 * and a press and release during the result phase passes them to ShowResult. Update also spins
 * rootObjects while isRotateObject is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SplitObjectController : EL_Singleton< SplitObjectController >
{
	/// <summary>
	/// Degrees turned per frame per unit of rotateDirection; for example (1,0,0) gives -6 degrees
	/// about Y each frame.
	/// </summary>
	const float rotateRate = 6.0f;

	/// <summary>
	/// ペップのサイズを変更する定数
	/// ペップオブジェクトのを大きくするとこのマジックナンバーは大きくする必要がある
	/// </summary>
	const float pepScale = 0.6f;

	//調査範囲
	public Vector3 SurveMargin;
	public GameObject CutBoard;
	public bool isRotateObject = false;

	public Vector3 rotateDirection;
	
	/// <summary>
	/// 現在のオブジェクトの状態を保存するオブジェクトのルート
	/// </summary>
	public GameObject rootObjects = null;

	/// <summary>
	/// Filled and emptied by SplitObject's Start and OnDisable, and sorted in place during scoring,
	/// so its order changes after FinishAndSurve.
	/// </summary>
	public List < GameObject > SplitObjectList = new List<GameObject>();

	public List<DifficultyLevel> DifficultyLevel = new List<DifficultyLevel>();

	/// <summary>
	/// Thresholds on the share spread, replaced from DifficultyLevel at finish. The grading order
	/// only makes sense with Excellent &lt;= Nice &lt;= Allowance.
	/// </summary>
	public float Allowance = 0.2f;
	public float Nice = 0.15f;
	public float Excellent = 0.1f;

	/// <summary>
	/// 切り取り後オブジェクトを回転等々させるための補助オブジェクト
	/// </summary>
	public GameObject animationHelper = null;

	public bool IsResult = false;
	public bool CurrentSuccess = false;
	public int CurrentStar = 0;
	public bool IsZero = false;

	/// <summary>
	/// Set only by a press during the result phase, so a release counts only after such a press.
	/// </summary>
	private bool started = false;

	public TurboSlice TurboSliceObject;
	
	
	protected override void Initialize(){}
	
	public static void DeleteSplitList( GameObject aSplitGameObject )
	{
		EL_Singleton< SplitObjectController >.GetInstance().SplitObjectList.Remove( aSplitGameObject );
	}
	public static void AddSplitList( GameObject aSplitGameObject )
	{
		EL_Singleton< SplitObjectController >.GetInstance().SplitObjectList.Add( aSplitGameObject );
		// The count is checked on every add, so the round ends on the add that brings the count to
		// PepCount.
		EL_Singleton< SplitObjectController >.GetInstance().CheckSplitCount();
	}
	
	public void ClearAllSplitList()
	{
		// Destroy takes effect later, so the list does not shrink inside this loop; entries leave
		// through each piece's OnDisable.
		for( int i = SplitObjectList.Count - 1; i >= 0; --i )
		{
			Destroy( SplitObjectList[i] );
		}
	}
	
	public void ClearFoodObject()
	{
		// Destroys each direct child of rootObjects; deeper descendants go with their parent.
		foreach( Transform tran in EL_Singleton< SplitObjectController >.GetInstance().rootObjects.transform )
		{
			Destroy( tran.gameObject );
		}
	}
	
	public void CheckSplitCount()
	{		
		LevelSet levelPair = DataSetList< LevelSet, Levels >.Get();
		GUIManager.GetMenu<Menu_Face>().ShowCuttingCount();
		
		if( levelPair.PepCount <= SplitObjectList.Count )
		{
			FinishAndSurve();
		}
	}

	public void FinishAndSurve()
	{
		// Input is switched off first so no further cut can add pieces while scoring runs.
		EL_Singleton<InputController>.GetInstance().enabled = false;

		CalcurateMeshVolumeRate();
		bool stat = true;

		//ピザカットの時の誤差許容範囲
		Allowance = DifficultyLevel[ GameRules.sInstance.Peps.Count - 2 ].Allowance;
		Nice = DifficultyLevel[ GameRules.sInstance.Peps.Count - 2 ].Nice;
		Excellent = DifficultyLevel[ GameRules.sInstance.Peps.Count - 2 ].Excellent;

		// After the ascending sort, index 0 holds the smallest share and the last index the
		// largest. The spread is their difference, truncated to three decimals. Example: shares
		// 0.30, 0.3237 and 0.3763 give 0.0763, then 0.076. With thresholds 0.2, 0.15 and 0.1 that
		// scores 3 stars.
		SplitObjectList.Sort( ( GameObject a, GameObject b ) => a.GetComponent<SplitObject>().meshVolumeRate.CompareTo( b.GetComponent<SplitObject>().meshVolumeRate ) );
		float spread = SplitObjectList[ 0 ].GetComponent<SplitObject>().meshVolumeRate - SplitObjectList[ SplitObjectList.Count - 1 ].GetComponent<SplitObject>().meshVolumeRate;
		spread = Mathf.Abs( spread );
		spread = (float)ToRoundDown( spread, 3 );

		int star = 0;
		// This star only travels in each piece's hash; SurveFinished sets CurrentStar separately
		// and adds the piece-count checks.
		if( spread > Allowance )
		{
			star = 0;
		}
		else if( spread <= Excellent )
		{
			star = 3;
		}
		else if( spread <= Nice )
		{
			star = 2;
		}
		else
		{
			star = 1;
		}


		// Re-sorting by world x hands pieces to Peps from left to right: piece i goes to Peps[i].
		SplitObjectList.Sort( ( GameObject a, GameObject b ) => a.transform.position.x.CompareTo( b.transform.position.x ) );

		for( int i = 0; i < SplitObjectList.Count; i++ )
		{
			// isUpside takes a 1-based position.
			stat = isUpside( i + 1 );
			Hashtable hash = new Hashtable();
			hash.Add( "rate", SplitObjectList[ i ].GetComponent<SplitObject>().meshVolumeRate );
			hash.Add( "isUpside", stat );
			hash.Add( "star", star );
			// The equal share, e.g. 0.25 for four Peps.
			hash.Add( "idealValue", 1f / GameRules.sInstance.Peps.Count );
			SplitObjectList[ i ].rigidbody.useGravity = true;
			SplitObjectList[ i ].rigidbody.isKinematic = false;
			// Pieces beyond Peps.Count get no owner and no tween but still have gravity turned on.
			if( i < GameRules.sInstance.Peps.Count )
			{
				SplitObjectList[ i ].GetComponent<SplitObject>().OwnerPep = GameRules.sInstance.Peps[ i ];
				Vector3 pepPos = GameRules.sInstance.Peps[ i ].transform.GetComponent<Pep>().Dish.transform.position;

				Vector3[] paths = new Vector3[ 5 ];
				// One fifth of the horizontal gap to the dish. The four lift waypoints all use
				// this same x offset and climb 50 units at a time in y and z, up to 200.
				float xvalue = ( GameRules.sInstance.Peps[ i ].transform.GetComponent<Pep>().Dish.transform.position.x - SplitObjectList[ i ].transform.position.x ) / 5f;
		
				Vector3 center = SplitObjectList[ i ].rigidbody.worldCenterOfMass;
				//距離ベクトル
				Vector3 distance = SplitObjectList[ i ].transform.position - center;
	
				paths[ 0 ] =  new Vector3( SplitObjectList[ i ].transform.position.x + xvalue, SplitObjectList[ i ].transform.position.y + 50f, SplitObjectList[ i ].transform.position.z + 50f );
				paths[ 1 ] =  new Vector3( SplitObjectList[ i ].transform.position.x + xvalue, SplitObjectList[ i ].transform.position.y + 100f, SplitObjectList[ i ].transform.position.z + 100f );
				paths[ 2 ] =  new Vector3( SplitObjectList[ i ].transform.position.x + xvalue, SplitObjectList[ i ].transform.position.y + 150f, SplitObjectList[ i ].transform.position.z + 150f );
				paths[ 3 ] =  new Vector3( SplitObjectList[ i ].transform.position.x + xvalue, SplitObjectList[ i ].transform.position.y + 200f, SplitObjectList[ i ].transform.position.z + 200f );
				paths[ 4 ] =  new Vector3( GameRules.sInstance.Peps[ i ].transform.GetComponent<Pep>().Dish.transform.position.x + distance.x, GameRules.sInstance.Peps[ i ].transform.GetComponent<Pep>().Dish.transform.position.y, GameRules.sInstance.Peps[ i ].transform.GetComponent<Pep>().Dish.transform.position.z );

				SplitObjectList[ i ].transform.GetComponent<SplitObject>().paramData = hash;
				// The delay staggers the pieces, e.g. piece 2 starts after 0.6 s. On completion
				// the Pep receives ShowVolumeRate with the same hash stored in paramData.
				iTween.MoveTo( SplitObjectList[ i ], iTween.Hash( "path", paths, "time", 1.5f, "delay", 0.3f* i,
				                                  "oncomplete", "ShowVolumeRate", "oncompletetarget", GameRules.sInstance.Peps[ i ].gameObject, "oncompleteparams", hash ) );
			}
		}
		// Called right away, before the tweens finish, and it reuses the thresholds just loaded.
		SurveFinished();

		IsResult = true;
		GUIManager.GetMenu<Menu_Face>().IsOnEscape = false;
		GUIManager.GetMenu<Menu_Face>().ShowTapToNext(true);
	}

	/// <summary>
	/// Shares sum to 1; for example volumes 2, 3 and 5 give 0.2, 0.3 and 0.5. A total of zero makes
	/// every share NaN.
	/// </summary>
	public void CalcurateMeshVolumeRate()
	{
		float allMeshVolume = 0f;
		//パーツ総体積を計算
		for( int i = 0; i < SplitObjectList.Count; i++ )
		{
			allMeshVolume += SplitObjectList[ i ].GetComponent<SplitObject>().meshVolume;
		}
		//パーツ体積比率を計算
		for( int j = 0; j < SplitObjectList.Count; j++ )
		{
			SplitObjectList[ j ].GetComponent<SplitObject>().meshVolumeRate = SplitObjectList[ j ].GetComponent<SplitObject>().meshVolume / allMeshVolume;
		}
	}
	
	public void SurveFinished()
	{

		for( int i = 0; i < SplitObjectList.Count; i++ )
		{
			Bounds r = SplitObjectList[ i ].GetComponent<Renderer>().bounds;
			SplitObjectList[ i ].GetComponent<MeshFilter>().mesh.Optimize();
			SplitObjectList[ i ].transform.TransformPoint(Vector3.one * 100);
		
			//转换锁定轴向 
			SplitObjectList[ i ].rigidbody.constraints = RigidbodyConstraints.FreezeAll;
			SplitObjectList[ i ].rigidbody.useGravity = true;
			SplitObjectList[ i ].rigidbody.isKinematic = false;
		}

		LevelSet levelPair = DataSetList< LevelSet, Levels >.Get();
		SplitObjectList.Sort( ( GameObject a, GameObject b ) => a.GetComponent<SplitObject>().meshVolumeRate.CompareTo( b.GetComponent<SplitObject>().meshVolumeRate ) );
		float spread = SplitObjectList[ 0 ].GetComponent<SplitObject>().meshVolumeRate - SplitObjectList[ SplitObjectList.Count - 1 ].GetComponent<SplitObject>().meshVolumeRate;
		spread = Mathf.Abs( spread );
		spread = (float)ToRoundDown( spread, 3 );

		// Having fewer or more pieces than Peps both score zero and set IsZero, which makes
		// CalcAccuracy return 0.
		if( GameRules.sInstance.Peps.Count > SplitObjectList.Count )
		{
			foreach( GameObject pep in GameRules.sInstance.Peps )
			{
				pep.GetComponent<Pep>().Angry();
			}
			CurrentSuccess = false;
			CurrentStar = 0;
			IsZero = true;
		}
		else if( GameRules.sInstance.Peps.Count < SplitObjectList.Count )
		{
			foreach( GameObject pep in GameRules.sInstance.Peps )
			{
				pep.GetComponent<Pep>().Angry();
			}
			CurrentSuccess = false;
			CurrentStar = 0;
			IsZero = true;
		}
		else if( spread > Allowance )
		{
			// The counts are equal here, so every piece was given an OwnerPep in FinishAndSurve.
			// All owners turn sad, then the owner of the smallest share turns angry.
			foreach( GameObject pep in SplitObjectList )
			{
				pep.GetComponent<SplitObject>().OwnerPep.GetComponent<Pep>().Sad();
			}
			if( SplitObjectList[ 0 ].GetComponent<SplitObject>().OwnerPep != null )
			{
				SplitObjectList[ 0 ].GetComponent<SplitObject>().OwnerPep.GetComponent<Pep>().Angry();
			}
			CurrentSuccess = false;
			CurrentStar = 0;
		}
		else if( spread <= Excellent )
		{
			foreach( GameObject pep in SplitObjectList )
			{
				pep.GetComponent<SplitObject>().OwnerPep.GetComponent<Pep>().Smile();
			}
			CurrentSuccess = true;
			CurrentStar = 3;
		}
		else if( spread <= Nice )
		{
			foreach( GameObject pep in SplitObjectList )
			{
				pep.GetComponent<SplitObject>().OwnerPep.GetComponent<Pep>().Smile();
			}
			CurrentSuccess = true;
			CurrentStar = 2;
		}
		else
		{
			foreach( GameObject pep in SplitObjectList )
			{
				pep.GetComponent<SplitObject>().OwnerPep.GetComponent<Pep>().Smile();
			}
			CurrentSuccess = true;
			CurrentStar = 1;
		}
	}

	/// <summary>
	/// Passes the result on, then clears the flags for the next round.
	/// </summary>
	public void ShowResult( bool aIsSuccess, int aStar )
	{
		EL_Singleton<EX2D_IndicatorManager>.GetInstance().clearMeter();
		GameRules.sInstance.ShowResult( aIsSuccess, aStar, CalcAccuracy( IsZero ) );
		CurrentSuccess = false;
		CurrentStar = 0;
		IsZero = false;
	}

	public float CalcAccuracy( bool IsZeroFlag )
	{
		float accuracy;
		if(  IsZeroFlag )
		{
			accuracy = 0f;
		}
		else
		{
			// The list is sorted by share at this point, so this is 1 minus the untruncated
			// spread. For shares 0.30 and 0.3763 it gives 0.9237.
			accuracy = 1f - Mathf.Abs(SplitObjectList[ SplitObjectList.Count - 1 ].GetComponent<SplitObject>().meshVolumeRate - SplitObjectList[ 0 ].GetComponent<SplitObject>().meshVolumeRate);
		}
	
		return accuracy;
	}


	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( isRotateObject )
		{
			RotateObject();
		}
		if( Input.GetMouseButtonDown( 0 ) )
		{
			// ShowResult runs once per press-and-release during the result phase; clearing
			// IsResult stops repeats.
			if( IsResult )
			{
				started = true;
			}
		}
		if( Input.GetMouseButtonUp( 0 ) )
		{
			if( started )
			{
				started = false;
				if( IsResult )
				{
					ShowResult( CurrentSuccess, CurrentStar );
					IsResult = false;
				}
			}
		}
	}

	public void InputDirection( Vector3 aDirection )
	{
		rotateDirection = aDirection;
	}

	void RotateObject()
	{
		// Multiplying on the left applies the step about the parent's axes. The input's y turns
		// about X, and its x turns about Y in the opposite sense.
		EL_Singleton< SplitObjectController >.GetInstance().rootObjects.transform.localRotation = Quaternion.Euler(
				rotateDirection.y * rotateRate,
				-rotateDirection.x * rotateRate,
				rotateDirection.z * rotateRate )
			* EL_Singleton<SplitObjectController>.GetInstance().rootObjects.transform.localRotation;
	}

	/// <summary>
	/// With up to four Peps every position is upside. With five or six, positions 1 to 3 are not;
	/// with seven or more, positions 1 to 4 are not. For six Peps, position 3 gives false and
	/// position 4 gives true.
	/// </summary>
	bool isUpside( int number )
	{
		
		bool stat = true;
		if( GameRules.sInstance.Peps.Count <= 4 )
		{
			stat = true;
		}
		else if( GameRules.sInstance.Peps.Count == 5 || GameRules.sInstance.Peps.Count == 6 )
		{
			if( number <= 3 )
			{
				stat = false;
			}
			else
			{
				stat = true;
			}
		}
		else
		{
			if( number <= 4 )
			{
				stat = false;
			}
			else
			{
				stat = true;
			}
		}
		return stat;
	}

	double ToRoundDown( double dValue, int iDigits )
	{
		double dCoef = System.Math.Pow( 10, iDigits );

		// Truncates toward zero at iDigits decimals: 0.0769 gives 0.076 and -0.0769 gives -0.076.
		return dValue > 0 ? System.Math.Floor( dValue * dCoef ) / dCoef
			: System.Math.Ceiling(dValue * dCoef) / dCoef;
	}
}

/// <summary>
/// One set of spread thresholds per pep count, starting from two.
/// </summary>
[System.Serializable]
public class DifficultyLevel
{
	public float Allowance;
	public float Nice;
	public float Excellent;
}
