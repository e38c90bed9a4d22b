using UnityEngine;

[System.Serializable]
public class LevelSet
{
	public int Id;
	public int PepCount;
	public float SplitObjectScale;
	public int CutObjectId;

	/// <summary>
	/// The prefab under Resources CutObjects of this level's cut object.
	/// </summary>
	public GameObject GetCutObject()
	{
		return (GameObject)Resources.Load( "CutObjects/" + GetCutObjectResourceName() );
	}

	/// <summary>
	/// ResourcePath of the CutObjects row whose Id is CutObjectId. Find leaves the CutObjects cursor
	/// where it is.
	/// </summary>
	public string GetCutObjectResourceName()
	{
		return DataSetList<CutObjectSet, CutObjects>.Find( aSet => aSet.Id == CutObjectId ).ResourcePath;
	}
}

public class Levels : DataSetList<LevelSet, Levels>
{
	protected override void Initialize()
	{
	}
}
