/*
 * Defines serializable records pairing an id with a resource path, and a DataSetList over them
 * whose Initialize does nothing.
 */
using System;

[Serializable]
public class CutObjectSet
{
	public int Id;
	public string ResourcePath;
}

public class CutObjects : DataSetList<CutObjectSet, CutObjects>
{
	protected override void Initialize() { }
}
