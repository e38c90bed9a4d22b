/*
 * One serializable world entry, whose Instantiate replaces GameRules' background with the asset at
 * "Background/" plus ResourceName.
 */
using UnityEngine;

[System.Serializable]
public class WorldSet
{
	public string KeyName;
	public string ResourceName;

	public int UnlockStarCount;

	public void Instantiate()
	{
		// Any existing background is destroyed first, so only one stays.
		if( null != GameRules.sInstance.BackgroundObject )
		{
			GameObject.Destroy( GameRules.sInstance.BackgroundObject );
			GameRules.sInstance.BackgroundObject = null;
		}
		GameRules.sInstance.BackgroundObject = (GameObject)GameObject.Instantiate( Resources.Load("Background/" + ResourceName ) );

		
	}
}

public class Worlds : DataSetList<  WorldSet, Worlds >
{
	protected override void Initialize()
	{
	
	}
}
