// Stand-in for the Unity engine (UnityEngine): vectors, quaternions, matrices, colours, Mathf, Random and geometry.
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
#pragma warning disable 660, 661
namespace UnityEngine;

public struct Vector2
{
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static readonly Vector2 zero = new(0, 0), one = new(1, 1);
	public float sqrMagnitude => x * x + y * y;
	public float magnitude => Mathf.Sqrt(sqrMagnitude);
	public Vector2 normalized => ((Vector3)this).normalized;
	public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
	public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
	public static Vector2 operator -(Vector2 a) => new(-a.x, -a.y);
	public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
	public static Vector2 operator *(float d, Vector2 a) => a * d;
	public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
	public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
	public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
	public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	public override string ToString() => Vector4.Fmt("F1", x, y);
}

public struct Vector3
{
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public Vector3(float x, float y) : this(x, y, 0) { }
	/// <summary>
	/// An index other than 0 or 1 reads or writes z here, whereas Unity throws
	/// IndexOutOfRangeException for anything outside 0 to 2.
	/// </summary>
	public float this[int i] { get => i == 0 ? x : i == 1 ? y : z; set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; } }
	public static readonly Vector3 zero = new(0, 0, 0), one = new(1, 1, 1), up = new(0, 1, 0), down = new(0, -1, 0), left = new(-1, 0, 0), right = new(1, 0, 0), forward = new(0, 0, 1), back = new(0, 0, -1);
	public float sqrMagnitude => x * x + y * y + z * z;
	public float magnitude => Mathf.Sqrt(sqrMagnitude);
	public Vector3 normalized => Normalize(this);
	public void Normalize() { this = Normalize(this); }
	public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > 1e-5f ? v / m : zero; }
	public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
	public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
	public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
	public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
	public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
	public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator *(float d, Vector3 a) => a * d;
	public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	public override string ToString() => Vector4.Fmt("F1", x, y, z);
}

public struct Vector4
{
	public float x, y, z, w;
	public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static float Dot(Vector4 a, Vector4 b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
	public static Vector4 Lerp(Vector4 a, Vector4 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public static Vector4 operator +(Vector4 a, Vector4 b) => new(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
	public static Vector4 operator -(Vector4 a, Vector4 b) => new(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
	public static Vector4 operator *(Vector4 a, float d) => new(a.x * d, a.y * d, a.z * d, a.w * d);
	public static bool operator ==(Vector4 a, Vector4 b) => Dot(a - b, a - b) < 9.99999944E-11f;
	public static bool operator !=(Vector4 a, Vector4 b) => !(a == b);
	public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
	public static implicit operator Vector3(Vector4 v) => new Vector3(v.x, v.y, v.z);
	internal static string Fmt(string f, params float[] v) => "(" + string.Join(", ", Array.ConvertAll(v, a => a.ToString(f, CultureInfo.InvariantCulture))) + ")";
}

public struct Quaternion
{
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static readonly Quaternion identity = new(0, 0, 0, 1);
	public static Quaternion AngleAxis(float angle, Vector3 axis)
	{
		axis = axis.normalized; float h = angle * Mathf.Deg2Rad / 2, s = Mathf.Sin(h);
		return new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(h));
	}
	// Unity's order: about z, then x, then y.
	public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
	public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
	public Vector3 eulerAngles
	{
		get
		{
			float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z), c = Mathf.Sqrt(m10 * m10 + m11 * m11), ey, ez = 0;
			if (c > 1e-4f) { ey = Mathf.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)); ez = Mathf.Atan2(m10, m11); }
			else ey = Mathf.Atan2(2 * (w * y - x * z), 1 - 2 * (y * y + z * z));
			return new Vector3(Deg(Mathf.Atan2(2 * (w * x - y * z), c)), Deg(ey), Deg(ez));
		}
		set { this = Euler(value); }
	}
	static float Deg(float r) { float a = Mathf.Repeat(r * Mathf.Rad2Deg, 360); return a >= 360 ? 0 : a; }
	public static Quaternion Inverse(Quaternion q) { float n = Dot(q, q); return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n); }
	public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
	public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => Slerp(a, b, t, false);
	public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => Slerp(a, b, t, true);
	static Quaternion Slerp(Quaternion a, Quaternion b, float t, bool s)
	{
		t = Mathf.Clamp01(t); float d = Dot(a, b), p = 1 - t, q = t;
		if (d < 0) { d = -d; q = -t; }
		if (s && d < 0.9995f) { float th = Mathf.Acos(d), n = Mathf.Sin(th); p = Mathf.Sin(p * th) / n; q = Mathf.Sign(q) * Mathf.Sin(t * th) / n; }
		Quaternion r = new Quaternion(a.x * p + b.x * q, a.y * p + b.y * q, a.z * p + b.z * q, a.w * p + b.w * q);
		float m = Mathf.Sqrt(Dot(r, r));
		return new Quaternion(r.x / m, r.y / m, r.z / m, r.w / m);
	}
	public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
	public static Quaternion LookRotation(Vector3 forward, Vector3 up)
	{
		// A zero forward gives identity silently here. Unity also returns identity but logs that
		// the look rotation viewing vector is zero.
		Vector3 c = forward.normalized; if (c == Vector3.zero) return identity;
		Vector3 a = Vector3.Cross(up, c).normalized;
		if (a == Vector3.zero) a = Vector3.Cross(Mathf.Abs(c.y) < 0.9f ? Vector3.up : Vector3.right, c).normalized;
		Vector3 b = Vector3.Cross(c, a);
		float t = a.x + b.y + c.z, s;
		if (t > 0) { s = Mathf.Sqrt(t + 1) * 2; return new Quaternion((b.z - c.y) / s, (c.x - a.z) / s, (a.y - b.x) / s, s / 4); }
		if (a.x > b.y && a.x > c.z) { s = Mathf.Sqrt(1 + a.x - b.y - c.z) * 2; return new Quaternion(s / 4, (b.x + a.y) / s, (c.x + a.z) / s, (b.z - c.y) / s); }
		if (b.y > c.z) { s = Mathf.Sqrt(1 + b.y - a.x - c.z) * 2; return new Quaternion((b.x + a.y) / s, s / 4, (c.y + b.z) / s, (c.x - a.z) / s); }
		s = Mathf.Sqrt(1 + c.z - a.x - b.y) * 2; return new Quaternion((c.x + a.z) / s, (c.y + b.z) / s, s / 4, (a.y - b.x) / s);
	}
	public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
		a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	public static Vector3 operator *(Quaternion q, Vector3 v)
	{
		Vector3 u = new Vector3(q.x, q.y, q.z), t = 2 * Vector3.Cross(u, v);
		return v + q.w * t + Vector3.Cross(u, t);
	}
	public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
	public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
}

public struct Matrix4x4
{
	public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;
	/// <summary>
	/// There is no range check here, unlike Unity, which throws IndexOutOfRangeException for an
	/// index outside 0 to 15.
	/// </summary>
	public float this[int i] { get => Unsafe.Add(ref m00, i); set => Unsafe.Add(ref m00, i) = value; }
	public float this[int r, int c] { get => this[r + c * 4]; set => this[r + c * 4] = value; }
	public static readonly Matrix4x4 identity = new() { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };
	public Vector4 GetColumn(int c) => new Vector4(this[0, c], this[1, c], this[2, c], this[3, c]);
	public Vector4 GetRow(int r) => new Vector4(this[r, 0], this[r, 1], this[r, 2], this[r, 3]);
	public void SetColumn(int c, Vector4 v) { this[0, c] = v.x; this[1, c] = v.y; this[2, c] = v.z; this[3, c] = v.w; }
	public static Matrix4x4 TRS(Vector3 p, Quaternion q, Vector3 s)
	{
		Matrix4x4 m = new Matrix4x4();
		m.SetColumn(0, q * Vector3.right * s.x); m.SetColumn(1, q * Vector3.up * s.y); m.SetColumn(2, q * Vector3.forward * s.z);
		m.SetColumn(3, new Vector4(p.x, p.y, p.z, 1)); return m;
	}
	public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
	{
		Matrix4x4 m = new Matrix4x4();
		for (int i = 0; i < 16; i++) m[i % 4, i / 4] = Vector4.Dot(a.GetRow(i % 4), b.GetColumn(i / 4));
		return m;
	}
	public static Vector4 operator *(Matrix4x4 a, Vector4 v) => new(Vector4.Dot(a.GetRow(0), v), Vector4.Dot(a.GetRow(1), v), Vector4.Dot(a.GetRow(2), v), Vector4.Dot(a.GetRow(3), v));
	public Vector3 MultiplyPoint(Vector3 p) { Vector4 v = this * new Vector4(p.x, p.y, p.z, 1); return (Vector3)v / v.w; }
	public Vector3 MultiplyPoint3x4(Vector3 p) => this * new Vector4(p.x, p.y, p.z, 1);
	public Vector3 MultiplyVector(Vector3 v) => this * (Vector4)v;
	public Matrix4x4 inverse
	{
		get
		{
			double[,] a = new double[4, 8];
			for (int r = 0; r < 4; r++) { for (int c = 0; c < 4; c++) a[r, c] = this[r, c]; a[r, r + 4] = 1; }
			for (int c = 0; c < 4; c++)
			{
				int p = c; for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
				if (a[p, c] == 0) return new Matrix4x4();
				for (int k = 0; k < 8; k++) (a[c, k], a[p, k]) = (a[p, k], a[c, k]);
				double d = a[c, c]; for (int k = 0; k < 8; k++) a[c, k] /= d;
				for (int r = 0; r < 4; r++) if (r != c) { double f = a[r, c]; for (int k = 0; k < 8; k++) a[r, k] -= f * a[c, k]; }
			}
			Matrix4x4 m = new Matrix4x4();
			for (int i = 0; i < 16; i++) m[i % 4, i / 4] = (float)a[i % 4, i / 4 + 4];
			return m;
		}
	}
}

public struct Color
{
	public float r, g, b, a;
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public Color(float r, float g, float b) : this(r, g, b, 1) { }
	public static readonly Color white = new(1, 1, 1), black = new(0, 0, 0), red = new(1, 0, 0), green = new(0, 1, 0), blue = new(0, 0, 1), yellow = new(1, 0.921568632f, 0.0156862754f), gray = new(0.5f, 0.5f, 0.5f), clear = new(0, 0, 0, 0);
	public static Color Lerp(Color a, Color b, float t) => Vector4.Lerp(a, b, t);
	public static Color operator +(Color a, Color b) => (Vector4)a + (Vector4)b;
	public static Color operator -(Color a, Color b) => (Vector4)a - (Vector4)b;
	public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
	public static Color operator *(Color a, float d) => (Vector4)a * d;
	public static Color operator *(float d, Color a) => (Vector4)a * d;
	public static bool operator ==(Color a, Color b) => (Vector4)a == (Vector4)b;
	public static bool operator !=(Color a, Color b) => !(a == b);
	public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
	public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
	public override string ToString() => "RGBA" + Vector4.Fmt("F3", r, g, b, a);
}

public static class Mathf
{
	public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI, Epsilon = float.Epsilon, Infinity = float.PositiveInfinity;
	public static float Sin(float f) => (float)Math.Sin(f);
	public static float Cos(float f) => (float)Math.Cos(f);
	public static float Tan(float f) => (float)Math.Tan(f);
	public static float Asin(float f) => (float)Math.Asin(f);
	public static float Acos(float f) => (float)Math.Acos(f);
	public static float Atan(float f) => (float)Math.Atan(f);
	public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
	public static float Sqrt(float f) => (float)Math.Sqrt(f);
	public static float Pow(float f, float p) => (float)Math.Pow(f, p);
	public static float Abs(float f) => Math.Abs(f);
	public static int Abs(int i) => Math.Abs(i);
	public static float Sign(float f) => f >= 0 ? 1 : -1;
	public static float Floor(float f) => (float)Math.Floor(f);
	public static int FloorToInt(float f) => (int)Math.Floor(f);
	public static int RoundToInt(float f) => (int)Math.Round(f);
	public static float Min(float a, float b) => a < b ? a : b;
	public static int Min(int a, int b) => a < b ? a : b;
	public static float Max(float a, float b) => a > b ? a : b;
	public static int Max(int a, int b) => a > b ? a : b;
	/// <summary>
	/// An empty argument list throws IndexOutOfRangeException here, whereas Unity's Mathf.Max
	/// returns 0 when given no values.
	/// </summary>
	public static float Max(params float[] v) { float m = v[0]; foreach (float f in v) m = Max(m, f); return m; }
	public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
	public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
	public static float Clamp01(float v) => Clamp(v, 0, 1);
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	public static float Repeat(float t, float l) => Clamp(t - Floor(t / l) * l, 0, l);
	public static bool Approximately(float a, float b) => Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), Epsilon * 8);
}

public static class Random
{
	static readonly System.Random sRandom = new System.Random();
	public static int Range(int min, int max) => max > min ? sRandom.Next(min, max) : min;
	/// <summary>
	/// The result never reaches max here, since NextDouble stays below 1. Unity's float
	/// Random.Range can return max as well.
	/// </summary>
	public static float Range(float min, float max) => min + (float)sRandom.NextDouble() * (max - min);
}

public struct Rect
{
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public struct Bounds
{
	public Vector3 center, extents;
	public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
	public Vector3 size { get => extents * 2; set => extents = value * 0.5f; }
	public Vector3 min { get => center - extents; set => SetMinMax(value, max); }
	public Vector3 max { get => center + extents; set => SetMinMax(min, value); }
	public void SetMinMax(Vector3 a, Vector3 b) { extents = (b - a) * 0.5f; center = a + extents; }
	public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
	public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
	public override string ToString() => "Center: " + center + ", Extents: " + extents;
	// World axis-aligned box around a local box seen through a transform.
	internal static Bounds ToWorld(Transform t, Bounds b)
	{
		Bounds w = new Bounds(t.TransformPoint(b.center), Vector3.zero);
		for (int i = 0; i < 8; i++) w.Encapsulate(t.TransformPoint(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
		return w;
	}
}

public struct Plane
{
	public Vector3 normal;
	public float distance;
	public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
	public Plane(Vector3 inNormal, float d) { normal = inNormal.normalized; distance = d; }
	public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(normal, p) + distance;
	public bool GetSide(Vector3 p) => GetDistanceToPoint(p) > 0;
	public bool Raycast(Ray ray, out float enter)
	{
		float v = Vector3.Dot(ray.direction, normal);
		enter = Mathf.Approximately(v, 0) ? 0 : -GetDistanceToPoint(ray.origin) / v;
		return enter > 0;
	}
}

public struct Ray
{
	Vector3 mDirection;
	public Vector3 origin;
	public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; mDirection = direction.normalized; }
	public Vector3 direction { get => mDirection; set => mDirection = value.normalized; }
	public Vector3 GetPoint(float d) => origin + mDirection * d;
	public override string ToString() => "Origin: " + origin + ", Dir: " + mDirection;
}
