using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An AbstractSliceHandler implementing class acts as a post-processing event.
/// </summary>
public abstract class AbstractSliceHandler : MonoBehaviour
{
	public abstract void handleSlice( GameObject[] results );
	/// <summary>
	/// Returns false unless a subclass overrides it; hierarchyPresence is not read here.
	/// </summary>
	public virtual bool cloneAlternate( Dictionary<string,bool> hierarchyPresence )
	{
		return false;
	}
}
