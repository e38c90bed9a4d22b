// Stand-in for the Unity engine (UnityEngine): raycasts against box and mesh colliders; rigid bodies keep their settings (no simulation).
namespace UnityEngine;

public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

[System.Flags]
public enum RigidbodyConstraints
{
	None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
	FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
}

public struct RaycastHit
{
	public Vector3 point, normal;
	public float distance;
	public int triangleIndex;
	public Collider collider;
	/// <summary>
	/// Always the collider's transform in this stub; Unity gives the transform of the hit Rigidbody
	/// when there is one.
	/// </summary>
	public Transform transform => collider != null ? collider.transform : null;
	public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
}

public static class Physics
{
	public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
	public static bool Raycast(Ray ray, out RaycastHit hit, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
	{
		hit = default; bool lAny = false;
		Vector3 o = ray.origin, d = ray.direction;
		foreach (GameObject go in GameObject.sSceneObjects)
		{
			if (!go.Live || (layerMask & (1 << go.layer)) == 0) continue;
			foreach (Collider c in go.GetComponents<Collider>())
				if (c.enabled && c.Hit(o, d, out float t, out Vector3 n, out int tri) && t <= distance && (!lAny || t < hit.distance))
				{
					lAny = true;
					hit = new RaycastHit { point = o + d * t, normal = n, distance = t, triangleIndex = tri, collider = c };
				}
		}
		return lAny;
	}
	public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(ray, out _, distance, layerMask);
}

public class Collider : Component
{
	public bool enabled = true;
	/// <summary>
	/// Looks only on the collider's own GameObject; in Unity a collider also attaches to a
	/// Rigidbody on a parent.
	/// </summary>
	public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
	public Bounds bounds => Bounds.ToWorld(transform, LocalBounds());
	internal virtual Bounds LocalBounds() => new Bounds();
	internal virtual bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector3 n, out int tri) { t = 0; n = default; tri = -1; return false; }
	// The ray goes into local space keeping its parameter t, which stays the world distance along the unit world direction.
	internal bool Hit(Vector3 o, Vector3 d, out float t, out Vector3 n, out int tri)
	{
		Transform tr = transform; Vector3 s = tr.lossyScale, inv = new Vector3(1 / s.x, 1 / s.y, 1 / s.z);
		if (s.x == 0 || s.y == 0 || s.z == 0) { t = 0; n = default; tri = -1; return false; }
		if (!LocalHit(tr.InverseTransformPoint(o), Vector3.Scale(tr.InverseTransformDirection(d), inv), out t, out n, out tri) || t < 0) return false;
		n = tr.TransformDirection(Vector3.Scale(n, inv)).normalized;
		return true;
	}
}

public class BoxCollider : Collider
{
	public Vector3 center, size = Vector3.one;
	internal override Bounds LocalBounds() => new Bounds(center, size);
	internal override bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector3 n, out int tri)
	{
		Bounds b = LocalBounds(); Vector3 lo = Vector3.Min(b.min, b.max), hi = Vector3.Max(b.min, b.max);
		float t1 = float.PositiveInfinity; t = float.NegativeInfinity; n = default; tri = -1;
		for (int i = 0; i < 3; i++)
		{
			if (d[i] == 0) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
			float a = (lo[i] - o[i]) / d[i], c = (hi[i] - o[i]) / d[i];
			if (a > c) (a, c) = (c, a);
			if (a > t) { t = a; n = Vector3.zero; n[i] = d[i] > 0 ? -1 : 1; }
			t1 = Mathf.Min(t1, c);
		}
		return t <= t1;
	}
}

public class MeshCollider : Collider
{
	public Mesh sharedMesh;
	public bool convex, smoothSphereCollisions;
	public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
	internal override Bounds LocalBounds() => sharedMesh != null ? sharedMesh.bounds : new Bounds();
	// Möller–Trumbore on every triangle, both faces; the normal faces the ray.
	internal override bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector3 n, out int tri)
	{
		t = float.PositiveInfinity; n = default; tri = -1;
		if (sharedMesh == null) return false;
		Vector3[] v = sharedMesh.mVertices; int[] T = sharedMesh.mTriangles;
		for (int i = 0; i + 2 < T.Length; i += 3)
		{
			Vector3 a = v[T[i]], e1 = v[T[i + 1]] - a, e2 = v[T[i + 2]] - a, p = Vector3.Cross(d, e2), s = o - a, q = Vector3.Cross(s, e1);
			float det = Vector3.Dot(e1, p), u = Vector3.Dot(s, p) / det, w = Vector3.Dot(d, q) / det, k = Vector3.Dot(e2, q) / det;
			if (det == 0 || u < 0 || w < 0 || u + w > 1 || k < 0 || k >= t) continue;
			t = k; tri = i / 3; n = Vector3.Cross(e1, e2);
		}
		if (Vector3.Dot(n, d) > 0) n = -n;
		return tri >= 0;
	}
}

public class Rigidbody : Component
{
	public bool isKinematic, useGravity = true;
	public float mass = 1;
	public Vector3 velocity, angularVelocity;
	public RigidbodyConstraints constraints;
	public Vector3 worldCenterOfMass
	{
		get
		{
			MeshFilter f = GetComponent<MeshFilter>();
			// Taken from the mesh bounds centre, or the position, in this stub; Unity computes it
			// from the attached colliders.
			return f != null && f.sharedMesh != null ? transform.TransformPoint(f.sharedMesh.bounds.center) : transform.position;
		}
	}
	/// <summary>
	/// These three do nothing in this stub, unlike Unity, which applies the force or torque to the
	/// body during simulation.
	/// </summary>
	public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
	public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { }
	public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
}

public class Collision
{
	public Collider collider;
	public GameObject gameObject => collider != null ? collider.gameObject : null;
	public Transform transform => collider != null ? collider.transform : null;
	public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
}
