/*
 * Slice handler that spawns the particle prefab, unrotated, at the position of the first result
 * object.
 */
using UnityEngine;

public class Splatter : AbstractSliceHandler {
	
	public Object particlePrefab;
	
	public override void handleSlice(GameObject[] results)
	{
		// Needs at least one result, because an empty array throws here.
		Vector3 effectLocation = results[0].transform.position;
		Instantiate(particlePrefab, effectLocation, Quaternion.identity);
	}
}
