// Stand-in for the TurboSlice Unity plug-in: cuts an object's mesh in two closed pieces along a plane.
using System.Collections.Generic;
using UnityEngine;

public class TurboSlice : MonoBehaviour {
	// iPlane is in go's LOCAL (mesh) space: (n.x, n.y, n.z, d), points p on it satisfy Dot(n, p) + d == 0.
	// Returns { positive side (Dot(n,p)+d >= 0), negative side }, or no pieces when the plane misses the mesh.
	// The cut face is capped by sorting the cut points by angle around their centroid: this assumes convex input.
	public GameObject[] splitByPlane(GameObject go, Vector4 iPlane, bool destroyOriginal) {
		Mesh lMesh = go.GetComponent<MeshFilter>().mesh;
		Vector3[] lVerts = lMesh.vertices;
		int[] lTris = lMesh.triangles;
		Vector3 lN = new Vector3(iPlane.x, iPlane.y, iPlane.z);
		float lLen = lN.magnitude;
		if (lLen <= 0f || lVerts.Length == 0) return new GameObject[0];
		lN /= lLen;
		float lD = iPlane.w / lLen, lSize = 1f, lVol = 0f;
		foreach (Vector3 v in lVerts) lSize = Mathf.Max(lSize, Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
		float lEps = lSize * 1e-5f;
		float[] lS = new float[lVerts.Length];
		bool lPos = false, lNeg = false;
		for (int i = 0; i < lVerts.Length; i++) {
			float s = Vector3.Dot(lN, lVerts[i]) + lD;
			lS[i] = Mathf.Abs(s) <= lEps ? 0f : s;
			lPos |= lS[i] > 0f;
			lNeg |= lS[i] < 0f;
		}
		if (!lPos || !lNeg) return new GameObject[0];

		Part[] lParts = { new Part(lVerts.Length), new Part(lVerts.Length) };
		List<Vector3> lCut = new List<Vector3>();
		List<int> lA = new List<int>(), lB = new List<int>();
		for (int t = 0; t < lTris.Length; t += 3) {
			Vector3 p1 = lVerts[lTris[t]], p2 = lVerts[lTris[t + 1]], p3 = lVerts[lTris[t + 2]];
			lVol += Vector3.Dot(p1, Vector3.Cross(p2, p3));
			lA.Clear(); lB.Clear();
			for (int k = 0; k < 3; k++) {
				int i = lTris[t + k], j = lTris[t + (k + 1) % 3];
				float si = lS[i], sj = lS[j];
				if (si >= 0f) lA.Add(i);
				if (si <= 0f) lB.Add(i);
				if (si == 0f) Weld(lCut, lVerts[i], lEps);
				if (si * sj < 0f) {
					// Computed from the positive end so a shared edge gives the same point from both triangles.
					int a = si > 0f ? i : j, b = si > 0f ? j : i;
					int c = -1 - Weld(lCut, lVerts[a] + (lVerts[b] - lVerts[a]) * (lS[a] / (lS[a] - lS[b])), lEps);
					lA.Add(c); lB.Add(c);
				}
			}
			lParts[0].Polygon(lA, lVerts, lCut);
			lParts[1].Polygon(lB, lVerts, lCut);
		}

		// Cap: cut points sorted counter-clockwise about n around their centroid.
		Vector3 lCenter = Vector3.zero;
		foreach (Vector3 p in lCut) lCenter += p;
		lCenter /= lCut.Count;
		Vector3 lU = Vector3.Cross(lN, Mathf.Abs(lN.x) < 0.9f ? Vector3.right : Vector3.up).normalized, lW = Vector3.Cross(lN, lU);
		lCut.Sort((p, q) => Angle(p - lCenter, lU, lW).CompareTo(Angle(q - lCenter, lU, lW)));
		// lVol > 0: triangles wind counter-clockwise seen from outside.
		bool lCcw = lVol >= 0f;
		for (int side = 0; side < 2; side++) {
			Part lPart = lParts[side];
			int lC = lPart.Add(lCenter), lFirst = lPart.Verts.Count;
			foreach (Vector3 p in lCut) lPart.Add(p);
			// The positive piece's cap faces -n, the negative piece's +n.
			bool lFlip = (side == 0) == lCcw;
			for (int k = 0; k < lCut.Count; k++) {
				int a = lFirst + k, b = lFirst + (k + 1) % lCut.Count;
				lPart.Tris.AddRange(lFlip ? new[] { lC, b, a } : new[] { lC, a, b });
			}
		}

		AbstractSliceHandler[] lHandlers = go.GetComponents<AbstractSliceHandler>();
		GameObject[] lPieces = new GameObject[2];
		for (int side = 0; side < 2; side++) {
			GameObject lPiece = (GameObject)Object.Instantiate(go);
			lPiece.name = go.name;
			lPiece.transform.parent = go.transform.parent;
			lPiece.transform.localPosition = go.transform.localPosition;
			lPiece.transform.localRotation = go.transform.localRotation;
			lPiece.transform.localScale = go.transform.localScale;
			Mesh lNew = new Mesh();
			lNew.vertices = lParts[side].Verts.ToArray();
			lNew.triangles = lParts[side].Tris.ToArray();
			lNew.RecalculateNormals();
			lNew.RecalculateBounds();
			lPiece.GetComponent<MeshFilter>().mesh = lNew;
			MeshCollider lCollider = lPiece.GetComponent<MeshCollider>();
			if (lCollider != null) lCollider.sharedMesh = lNew;
			lPieces[side] = lPiece;
		}
		if (destroyOriginal) {
			go.SetActiveRecursively(false);
			Destroy(go);
		}
		foreach (AbstractSliceHandler lHandler in lHandlers) lHandler.handleSlice(lPieces);
		return lPieces;
	}

	static float Angle(Vector3 v, Vector3 u, Vector3 w) { return Mathf.Atan2(Vector3.Dot(v, w), Vector3.Dot(v, u)); }

	static int Weld(List<Vector3> iPoints, Vector3 p, float iEps) {
		for (int i = 0; i < iPoints.Count; i++) if ((iPoints[i] - p).sqrMagnitude <= iEps * iEps) return i;
		iPoints.Add(p);
		return iPoints.Count - 1;
	}

	// One side's mesh: original vertices and cut points (encoded -1 - cutIndex) map to its own indices.
	class Part {
		public List<Vector3> Verts = new List<Vector3>();
		public List<int> Tris = new List<int>();
		int[] mMap;
		Dictionary<int, int> mCutMap = new Dictionary<int, int>();
		public Part(int n) { mMap = new int[n]; for (int i = 0; i < n; i++) mMap[i] = -1; }
		public int Add(Vector3 p) { Verts.Add(p); return Verts.Count - 1; }
		int Index(int i, Vector3[] iVerts, List<Vector3> iCut) {
			if (i >= 0) return mMap[i] >= 0 ? mMap[i] : (mMap[i] = Add(iVerts[i]));
			int c;
			if (!mCutMap.TryGetValue(i, out c)) mCutMap[i] = c = Add(iCut[-1 - i]);
			return c;
		}
		// Fan-triangulates a clipped triangle (a convex polygon of 3 or 4 corners), keeping its winding.
		public void Polygon(List<int> iPoly, Vector3[] iVerts, List<Vector3> iCut) {
			if (iPoly.Count < 3) return;
			int lFirst = Index(iPoly[0], iVerts, iCut);
			for (int k = 1; k + 1 < iPoly.Count; k++) {
				Tris.Add(lFirst);
				Tris.Add(Index(iPoly[k], iVerts, iCut));
				Tris.Add(Index(iPoly[k + 1], iVerts, iCut));
			}
		}
	}
}

public class ShatterScheduler : MonoBehaviour {}
