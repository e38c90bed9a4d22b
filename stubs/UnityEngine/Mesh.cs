// Stand-in for the Unity engine (UnityEngine): Mesh, MeshFilter, renderers, Material and Shader (nothing is drawn).
namespace UnityEngine;

public enum TransparencySortMode { Default, Perspective, Orthographic }

public class Mesh : Object
{
	internal Vector3[] mVertices = new Vector3[0], mNormals = new Vector3[0];
	internal int[] mTriangles = new int[0];
	Vector2[] mUV = new Vector2[0];
	public Bounds bounds;
	static T[] C<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
	public Vector3[] vertices { get => C(mVertices); set { mVertices = C(value); RecalculateBounds(); } }
	public Vector3[] normals { get => C(mNormals); set => mNormals = C(value); }
	public int[] triangles { get => C(mTriangles); set => mTriangles = C(value); }
	public Vector2[] uv { get => C(mUV); set => mUV = C(value); }
	public int vertexCount => mVertices.Length;
	public void RecalculateBounds()
	{
		Bounds b = new Bounds(mVertices.Length > 0 ? mVertices[0] : Vector3.zero, Vector3.zero);
		foreach (Vector3 v in mVertices) b.Encapsulate(v);
		bounds = b;
	}
	public void RecalculateNormals()
	{
		Vector3[] n = new Vector3[mVertices.Length];
		for (int i = 0; i + 2 < mTriangles.Length; i += 3)
		{
			Vector3 a = mVertices[mTriangles[i]], f = Vector3.Cross(mVertices[mTriangles[i + 1]] - a, mVertices[mTriangles[i + 2]] - a);
			for (int k = 0; k < 3; k++) n[mTriangles[i + k]] += f;
		}
		for (int i = 0; i < n.Length; i++) n[i].Normalize();
		mNormals = n;
	}
	public void Optimize() { }
	public void Clear() { mVertices = new Vector3[0]; mNormals = new Vector3[0]; mTriangles = new int[0]; mUV = new Vector2[0]; bounds = new Bounds(); }
}

public class MeshFilter : Component
{
	public Mesh sharedMesh;
	/// <summary>
	/// Returns the shared mesh itself, unlike Unity, which gives each filter its own copy on first
	/// access; Renderer.material likewise returns the shared material.
	/// </summary>
	public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
}

public class Renderer : Component
{
	public bool enabled = true;
	public Material sharedMaterial;
	public Material material { get => sharedMaterial; set => sharedMaterial = value; }
	public Bounds bounds
	{
		get
		{
			MeshFilter f = GetComponent<MeshFilter>();
			return f != null && f.sharedMesh != null ? Bounds.ToWorld(transform, f.sharedMesh.bounds) : new Bounds(transform.position, Vector3.zero);
		}
	}
}

public class MeshRenderer : Renderer { }

public class LineRenderer : Renderer
{
	public bool useWorldSpace = true;
	public float startWidth = 1, endWidth = 1;
	Vector3[] mPositions = { Vector3.zero, Vector3.forward };
	public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	public void SetVertexCount(int count) => System.Array.Resize(ref mPositions, count);
	public void SetPosition(int index, Vector3 position) { mPositions[index] = position; }
}

public class Shader : Object
{
	/// <summary>
	/// Gives a new shader for any name, unlike Unity, which returns null when no shader has that
	/// name.
	/// </summary>
	public static Shader Find(string name) => new Shader { name = name };
}

public class Material : Object
{
	public Shader shader;
	public Color color = Color.white;
	public Vector2 mainTextureScale = Vector2.one, mainTextureOffset;
	public Material(Shader shader) { this.shader = shader; }
}
