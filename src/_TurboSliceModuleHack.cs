/*
 * Slicing component that reports no skinned-mesh support. Its splitByPlaneRD returns a new empty
 * array and leaves its arguments untouched.
 */
using UnityEngine;

public class _TurboSliceModuleHack : MonoBehaviour
{
	public const bool supportsSkinned = false;
	
	public _TurboSliceModuleHack()
	{
	}
	
	public GameObject[] splitByPlaneRD( GameObject go, Vector4 plane , bool destroyOriginal ){
		return new GameObject[0];
	}
}
