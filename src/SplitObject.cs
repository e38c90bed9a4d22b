/*
 * Marks a mesh piece that takes part in cutting. Each piece registers with SplitObjectController
 * in Start and unregisters when disabled; a piece flagged IsFirst clears the flag and skips that
 * registration. Split cuts the mesh with the controller's TurboSliceObject. PostSplit then
 * measures each new piece's volume, reparents it under rootObjects and, for a two-piece cut,
 * pushes the pieces and the existing ones apart. The controller later fills meshVolumeRate,
 * OwnerPep and paramData, which OnCollisionEnter hands to the owning Pep.
 */
using UnityEngine;
using System.Collections;

public class SplitObject : MonoBehaviour
{
	/// <summary>
	/// 割ったメッシュの体積
	/// </summary>
	public float meshVolume = 0f;

	/// <summary>
	/// このオブジェの体積比率
	/// </summary>
	public float meshVolumeRate = 0f;

	/// <summary>
	/// このオブジェが所属するペップ
	/// </summary>
	public GameObject OwnerPep;

	/// <summary>
	/// 最初の分割直後のもとのメッシュかどうか
	/// </summary>
	public bool IsFirst;

	/// <summary>
	/// 終了時に受け渡し
	/// </summary>
	public Hashtable paramData;

	// Use this for initialization
	void Start ()
	{
		if( IsFirst )
		{
			IsFirst = false;
			return;
		}

		SplitObjectController.AddSplitList( gameObject );

	}

	/// <summary>
	/// Receives InputController's "Split": iHash "objects" holds world planes. Each is taken into
	/// this object's mesh space (normals scale by the object's scale) and cut with the slicer; the
	/// first plane that cuts hands its pieces to PostSplit, and this object is gone after it. A
	/// plane that misses leaves the object as it is.
	/// </summary>
	void Split( Hashtable iHash )
	{
		foreach( Plane lPlane in (Plane[])iHash[ "objects" ] )
		{
			// Stops as soon as the object is inactive, so no further plane is applied to it.
			if( !gameObject.active )
			{
				return;
			}
			// A Plane satisfies dot(normal, x) + distance = 0, so -normal * distance is its point
			// nearest the world origin. For example, normal (0,1,0) with distance -2 gives
			// (0,2,0). That point is then moved into local space.
			Vector3 lPoint = transform.InverseTransformPoint( -lPlane.normal * lPlane.distance );
			// Rotating the normal back and then multiplying by lossyScale keeps it perpendicular
			// to the cut in mesh space under non-uniform scale. With no rotation and scale
			// (2,1,1), a world normal along (1,1,0) becomes (2,1,0) before normalizing.
			Vector3 lNormal = Vector3.Scale( transform.InverseTransformDirection( lPlane.normal ), transform.lossyScale ).normalized;
			// The plane is packed as (a,b,c,d) with d = -dot(normal, point), so local points x
			// with dot(normal, x) + d = 0 lie on it.
			GameObject[] lPieces = EL_Singleton<SplitObjectController>.GetInstance().TurboSliceObject.splitByPlane( gameObject, new Vector4( lNormal.x, lNormal.y, lNormal.z, -Vector3.Dot( lNormal, lPoint ) ), true );
			// A null or empty result means this plane missed the mesh, and the loop tries the next
			// one.
			if( lPieces != null && lPieces.Length > 0 )
			{
				Hashtable lHash = new Hashtable();
				lHash.Add( "objects", lPieces );
				lHash.Add( "line", iHash[ "line" ] );
				lHash.Add( "position", iHash[ "position" ] );
				PostSplit( lHash );
				return;
			}
		}
	}

	public void PostSplit( Hashtable paramData )
	{
		// Expects "objects" as GameObject[], each with a MeshFilter and a SplitObject, plus
		// Vector3 values under "line" and "position".
		GameObject[] objs = (GameObject[])paramData[ "objects" ];
		Vector3 normal = (Vector3)paramData[ "line" ];
		for( int i = 0; i < objs.Length; ++i )
		{
			Mesh mesh = objs[i].GetComponent<MeshFilter>().mesh;
			// The volume comes from the mesh's local-space vertices, so the transform's scale is
			// not part of it.
			float meshVol = VolumeOfMesh( mesh );
			objs[i].GetComponent<SplitObject>().meshVolume = meshVol;
			//現メッシュツリーにつけなおす
			objs[i].transform.parent = EL_Singleton<SplitObjectController>.GetInstance().rootObjects.transform;
			// Every piece gets the same local position and zero local rotation under rootObjects.
			objs[i].transform.localPosition = (Vector3)paramData[ "position" ];
			objs[i].transform.localRotation = Quaternion.Euler( 0, 0, 0 );
		}
		
		// 回転他
		if( objs.Length == 2 )
		{
			// Runs only for a two-piece cut. The line is rotated by the camera rotation and by -90
			// or +90 degrees about Z, giving two opposite directions across the cut. With an
			// identity camera and line (1,0,0), newNormal is (0,-1,0) and newNormal2 is (0,1,0).
			Quaternion cameraRotation = Camera.mainCamera.transform.rotation;
			Quaternion rotateQuaternion = cameraRotation * Quaternion.Euler( 0, 0, -90 );
			Quaternion rotateQuaternion2 = cameraRotation * Quaternion.Euler( 0, 0, 90 );

			Vector3 newNormal = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, Vector3.one ).MultiplyVector(normal).normalized;
			Vector3 newNormal2 = Matrix4x4.TRS(Vector3.zero, rotateQuaternion2, Vector3.one ).MultiplyVector(normal).normalized;

			// The piece with the larger world x moves 3 units along newNormal2 and the other along
			// newNormal. In the example above, the right piece moves 3 up and the left piece 3
			// down.
			if( objs[0].transform.position.x > objs[1].transform.position.x )
			{
				objs[0].transform.position = new Vector3( objs[0].transform.position.x + newNormal2.x * 3, objs[0].transform.position.y + newNormal2.y * 3, objs[0].transform.position.z + newNormal2.z * 3 );
				objs[1].transform.position = new Vector3( objs[1].transform.position.x + newNormal.x * 3, objs[1].transform.position.y + newNormal.y * 3, objs[1].transform.position.z + newNormal.z * 3 );
			}
			else
			{
				objs[0].transform.position = new Vector3( objs[0].transform.position.x + newNormal.x * 3, objs[0].transform.position.y + newNormal.y * 3, objs[0].transform.position.z + newNormal.z * 3 );
				objs[1].transform.position = new Vector3( objs[1].transform.position.x + newNormal2.x * 3, objs[1].transform.position.y + newNormal2.y * 3, objs[1].transform.position.z + newNormal2.z * 3 );
			}

			// Other registered objects also move 3 units, judged against objs[0]'s already shifted
			// position. In each branch both y cases choose the same direction, so only the side of
			// objs[0]'s x matters. An object level with objs[0] on x or on y is not moved.
			foreach( GameObject obj in EL_Singleton<SplitObjectController>.GetInstance().SplitObjectList )
			{
				if( objs[0].transform.position.x > objs[1].transform.position.x )
				{
					// When objs[0] is the right piece, objects to its right take newNormal and
					// those to its left take newNormal2; the else branch swaps this.
					if( obj.transform.position.x > objs[0].transform.position.x )
					{
						if( obj.transform.position.y > objs[0].transform.position.y )
						{
							obj.transform.position = new Vector3( obj.transform.position.x + newNormal.x * 3, obj.transform.position.y + newNormal.y * 3, obj.transform.position.z + newNormal.z * 3 );
							continue;
						}
					}
					if( obj.transform.position.x < objs[0].transform.position.x )
					{
						if( obj.transform.position.y > objs[0].transform.position.y )
						{
							obj.transform.position = new Vector3( obj.transform.position.x + newNormal2.x * 3, obj.transform.position.y + newNormal2.y * 3, obj.transform.position.z + newNormal2.z * 3 );
							continue;
						}
					}
					if( obj.transform.position.x > objs[0].transform.position.x )
					{
						if( obj.transform.position.y < objs[0].transform.position.y )
						{
							obj.transform.position = new Vector3( obj.transform.position.x + newNormal.x * 3, obj.transform.position.y + newNormal.y * 3, obj.transform.position.z + newNormal.z * 3 );
							continue;
						}
					}
					if( obj.transform.position.x < objs[0].transform.position.x )
					{
						if( obj.transform.position.y < objs[0].transform.position.y )
						{
							obj.transform.position = new Vector3( obj.transform.position.x + newNormal2.x * 3, obj.transform.position.y + newNormal2.y * 3, obj.transform.position.z + newNormal2.z * 3 );
						}
					}
				}
				else
				{
					if( obj.transform.position.x > objs[0].transform.position.x )
					{
						if( obj.transform.position.y > objs[0].transform.position.y )
						{
							obj.transform.position = new Vector3( obj.transform.position.x + newNormal2.x * 3, obj.transform.position.y + newNormal2.y * 3, obj.transform.position.z + newNormal2.z * 3 );
							continue;
						}
					}
					if( obj.transform.position.x < objs[0].transform.position.x )
					{
						if( obj.transform.position.y > objs[0].transform.position.y )
						{
							obj.transform.position = new Vector3( obj.transform.position.x + newNormal.x * 3, obj.transform.position.y + newNormal.y * 3, obj.transform.position.z + newNormal.z * 3 );
							continue;
						}
					}
					if( obj.transform.position.x > objs[0].transform.position.x )
					{
						if( obj.transform.position.y < objs[0].transform.position.y )
						{
							obj.transform.position = new Vector3( obj.transform.position.x + newNormal2.x * 3, obj.transform.position.y + newNormal2.y * 3, obj.transform.position.z + newNormal2.z * 3 );
							continue;
						}
					}
					if( obj.transform.position.x < objs[0].transform.position.x )
					{
						if( obj.transform.position.y < objs[0].transform.position.y )
						{
							obj.transform.position = new Vector3( obj.transform.position.x + newNormal.x * 3, obj.transform.position.y + newNormal.y * 3, obj.transform.position.z + newNormal.z * 3 );
						}
					}
				}
			}
		}

	}

	/// <summary>
	/// Runs also when Destroy takes effect, so destroyed pieces leave the controller's list.
	/// </summary>
	public void OnDisable()
	{
		SplitObjectController.DeleteSplitList( gameObject );
	}

	/// <summary>
	/// Returns the signed volume of the tetrahedron spanned by the origin and the triangle, dot(p1,
	/// cross(p2, p3)) / 6. For p1=(1,0,0), p2=(0,1,0), p3=(0,0,1) only v123 is non-zero, giving
	/// 1/6. The sign follows the winding.
	/// </summary>
	public float SignedVolumeOfTriangle( Vector3 p1, Vector3 p2, Vector3 p3 )
	{
		float v321 = p3.x * p2.y * p1.z;
		float v231 = p2.x * p3.y * p1.z;
		float v312 = p3.x * p1.y * p2.z;
		float v132 = p1.x * p3.y * p2.z;
		float v213 = p2.x * p1.y * p3.z;
		float v123 = p1.x * p2.y * p3.z;
		
		return ( 1.0f / 6.0f ) * ( -v321 + v231 + v312 - v132 - v213 + v123 );		
	}

	/// <summary>
	/// Summing the origin tetrahedra of a closed mesh cancels the parts outside it and leaves the
	/// enclosed volume. Abs removes the dependence on winding direction. A cube of side 1 with 12
	/// triangles gives 1, and a mesh with no triangles gives 0.
	/// </summary>
	public float VolumeOfMesh( Mesh mesh )
	{
		float volume = 0;
		
		Vector3[] vertices = mesh.vertices;
		int[] triangles = mesh.triangles;

		for( int i = 0; i < mesh.triangles.Length; i += 3 )
		{
			Vector3 p1 = vertices[ triangles[i + 0] ];
			Vector3 p2 = vertices[ triangles[i + 1] ];
			Vector3 p3 = vertices[ triangles[i + 2] ];
			
			volume += SignedVolumeOfTriangle( p1, p2, p3 );
		}
		return Mathf.Abs( volume );
	}

	void OnCollisionEnter( Collision collision )
	{
		// Relies on OwnerPep and paramData, which FinishAndSurve sets only for the first
		// Peps.Count pieces sorted by x.
		iTween.Stop( gameObject );
		OwnerPep.transform.GetComponent< Pep >().ShowVolumeRate( paramData );
	}
}
