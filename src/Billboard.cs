using UnityEngine;

public class Billboard : MonoBehaviour {
	public bool IsAlways;
	
	private Camera mCamera;
	// Use this for initialization
	void Start () {
		mCamera = Camera.mainCamera;
	}
	
	// Update is called once per frame
	void Update () {
		// Copying the camera's facing and up keeps the sprite parallel to the view plane.
		transform.LookAt(transform.position + mCamera.transform.rotation * Vector3.forward, mCamera.transform.rotation * Vector3.up);
	}
}
