// Stand-in for the Unity engine (UnityEngine): Camera with perspective and orthographic projection; renders nothing.
namespace UnityEngine;

public class Camera : Behaviour
{
	public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5;
	public bool orthographic;
	public TransparencySortMode transparencySortMode;
	public RenderTexture targetTexture;
	float mAspect;
	public float near { get => nearClipPlane; set => nearClipPlane = value; }
	public float aspect { get => mAspect > 0 ? mAspect : (float)pixelWidth / pixelHeight; set => mAspect = value; }
	public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
	public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
	/// <summary>
	/// Draws nothing here. Unity's Camera.Render renders the camera's view, into targetTexture when
	/// one is set.
	/// </summary>
	public void Render() { }
	public static Camera mainCamera => main;
	public static Camera main
	{
		get
		{
			foreach (GameObject go in GameObject.sSceneObjects)
			{
				Camera c = go.Live && go.tag == "MainCamera" ? go.GetComponent<Camera>() : null;
				if (c != null && c.enabled) return c;
			}
			return null;
		}
	}

	// Camera space: looks along +z with +y up; z is the distance along the view.
	Vector3 Local(Vector3 v)
	{
		float h = orthographic ? orthographicSize : v.z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
		return new Vector3((v.x * 2 - 1) * h * aspect, (v.y * 2 - 1) * h, v.z);
	}
	public Vector3 ViewportToWorldPoint(Vector3 v) => transform.position + transform.rotation * Local(v);
	public Vector3 WorldToViewportPoint(Vector3 p)
	{
		Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position), e = Local(new Vector3(1, 1, l.z));
		return new Vector3((l.x / e.x + 1) / 2, (l.y / e.y + 1) / 2, l.z);
	}
	public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
	public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
	public Ray ViewportPointToRay(Vector3 v) => new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.rotation * (orthographic ? Vector3.forward : Local(new Vector3(v.x, v.y, 1))));
	public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(new Vector3(s.x / pixelWidth, s.y / pixelHeight));
}
