using UnityEngine;
using System.Collections;

/// <summary>
/// A character at the table. It plays its moods on boneAnimation and shows the share of the piece
/// it was given on its meter.
/// </summary>
public class Pep : MonoBehaviour
{
	/// <summary>
	/// The meter child (EX2D_Indicator with MeterController), inactive until a share is shown.
	/// </summary>
	public GameObject meter;
	public Animation boneAnimation;
	public GameObject Dish;

	public void Smile()
	{
		boneAnimation.Play( "smile" );
	}

	public void Angry()
	{
		boneAnimation.Play( "angry" );
	}

	public void Sad()
	{
		boneAnimation.Play( "sad" );
	}

	public void Wait()
	{
		boneAnimation.Play( "wait" );
	}

	/// <summary>
	/// iHash is the one SplitObjectController.FinishAndSurve builds: "rate" and "idealValue"
	/// (floats), "star" (int) and "isUpside" (bool).
	/// </summary>
	public void ShowVolumeRate( Hashtable iHash )
	{
		meter.SetActiveRecursively( true );
		meter.GetComponent<MeterController>().SetRate( (float)iHash[ "rate" ], (float)iHash[ "idealValue" ], (int)iHash[ "star" ], (bool)iHash[ "isUpside" ] );
	}
}
