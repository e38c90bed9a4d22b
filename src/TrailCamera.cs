using UnityEngine;

public class TrailCamera : MonoBehaviour
{
	public static TrailCamera sInstance;
	
	// Use this for initialization
	void Awake()
	{
		sInstance = this;
	}

	/// <summary>
	/// Matches the parent camera's field of view every frame, so the parent must have a Camera.
	/// </summary>
	public void Refresh()
	{
		//FOV調整
		camera.fieldOfView = transform.parent.camera.fieldOfView;
	}

	// Update is called once per frame
	void Update()
	{
		Refresh();
	}
}
