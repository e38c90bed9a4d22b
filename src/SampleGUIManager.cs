using UnityEngine;

/// <summary>
/// An empty MonoBehaviour with no behaviour.
/// </summary>
public class SampleGUIManager : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
	}

}
