/*
 * Tests whether a point lies within a triangle by checking that each edge, seen from the point,
 * turns the same way as the triangle's normal. The overload that takes a normal skips computing
 * it; a normal pointing the other way rejects interior points.
 */
using UnityEngine;

public static class Tools
{
	public static bool IsPointInsideTriangle( ref Vector3 point, ref Vector3 triangle0, ref Vector3 triangle1, ref Vector3 triangle2 )
	{
		Vector3 triangleNormal = Vector3.Cross( triangle1 - triangle0, triangle2 - triangle0 );
		return IsPointInsideTriangle( ref point, ref triangle0, ref triangle1, ref triangle2, ref triangleNormal );
	}

	public static bool IsPointInsideTriangle( ref Vector3 point, ref Vector3 triangle0, ref Vector3 triangle1, ref Vector3 triangle2, ref Vector3 triangleNormal )
	{
		// A degenerate triangle, with collinear or repeated vertices, always gives false.
		if ( Vector3.Cross( triangle1 - triangle0, triangle2 - triangle0 ) == Vector3.zero )
		{
			//点を含まない不正な三角形なのでfalseを返す
			return false;
		}
	
		// 点から各頂点に向かうベクトル
		Vector3 v0 = triangle0- point;
		Vector3 v1 = triangle1 - point;
		Vector3 v2 = triangle2 - point;
	
		// 各ベクトルの外積を取ったものと平面の法線を比較する
		if( Vector3.Dot( Vector3.Cross( v0, v1 ), triangleNormal ) < 0 ||
			Vector3.Dot( Vector3.Cross( v1, v2 ), triangleNormal ) < 0 ||
			Vector3.Dot( Vector3.Cross( v2, v0 ), triangleNormal ) < 0 )
		{
			// Reached when an edge's cross product points against the normal.
			return false;
		}
		
		// Zero products pass, so points on an edge count as inside. For the triangle (0,0,0),
		// (1,0,0), (0,1,0), the point (0.2,0.2,0) gives positive products.
		return true;
	}
}
