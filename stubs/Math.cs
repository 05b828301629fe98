// Stand-in for the Unity engine API (UnityEngine): Vector2, Vector3, Quaternion, Color, Bounds, Ray, Mathf and Random with real maths.
using System;
using System.Globalization;

namespace UnityEngine;

/// <summary>
/// Value types and static helpers for vectors, rotations, colours, boxes and random numbers,
/// computed with real float maths so that callers get Unity-like results; Vector3 and Quaternion
/// supply the arithmetic that Bounds, Ray and the other stub files build on.
/// </summary>
public struct Vector2
{
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
	public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
}

public struct Vector3
{
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	/// <summary>
	/// Any index other than 0 or 1 reads z here, and writing one sets z, whereas Unity throws
	/// IndexOutOfRangeException for an index outside 0 to 2.
	/// </summary>
	public float this[int i]
	{
		get => i == 0 ? x : i == 1 ? y : z;
		set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
	}
	public static Vector3 zero => new(0, 0, 0);
	public static Vector3 one => new(1, 1, 1);
	public static Vector3 up => new(0, 1, 0);
	public static Vector3 down => new(0, -1, 0);
	public static Vector3 left => new(-1, 0, 0);
	public static Vector3 right => new(1, 0, 0);
	public static Vector3 forward => new(0, 0, 1);
	public static Vector3 back => new(0, 0, -1);

	public float sqrMagnitude => x * x + y * y + z * z;
	public float magnitude => MathF.Sqrt(sqrMagnitude);
	public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
	public void Normalize() => this = normalized;

	public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
	public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
	public static float Angle(Vector3 from, Vector3 to)
	{
		float d = MathF.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
		return d < 1e-15f ? 0 : MathF.Acos(Mathf.Clamp(Dot(from, to) / d, -1, 1)) * Mathf.Rad2Deg;
	}
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
	{
		var d = target - current;
		float m = d.magnitude;
		return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
	}
	public static Vector3 ProjectOnPlane(Vector3 v, Vector3 n) => v - n * (Dot(v, n) / Dot(n, n));
	public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal) => inDirection - 2 * Dot(inNormal, inDirection) * inNormal;
	public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
	public static Vector3 Min(Vector3 a, Vector3 b) => new(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z));
	public static Vector3 Max(Vector3 a, Vector3 b) => new(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z));

	public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
	public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator *(float d, Vector3 a) => a * d;
	public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
	public override int GetHashCode() => HashCode.Combine(x, y, z);
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

public struct Quaternion
{
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity => new(0, 0, 0, 1);

	public static Quaternion operator *(Quaternion a, Quaternion b) => new(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
		a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
		a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
		a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	public static Vector3 operator *(Quaternion q, Vector3 v)
	{
		var u = new Vector3(q.x, q.y, q.z);
		var t = 2 * Vector3.Cross(u, v);
		return v + q.w * t + Vector3.Cross(u, t);
	}

	public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
	public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);
	internal static Quaternion Norm(Quaternion q)
	{
		float m = MathF.Sqrt(Dot(q, q));
		return m < 1e-6f ? identity : new(q.x / m, q.y / m, q.z / m, q.w / m);
	}

	// Unity's order: rotate about z, then x, then y.
	public static Quaternion Euler(float x, float y, float z)
	{
		float r = Mathf.Deg2Rad * 0.5f;
		return new Quaternion(0, MathF.Sin(y * r), 0, MathF.Cos(y * r)) * new Quaternion(MathF.Sin(x * r), 0, 0, MathF.Cos(x * r))
			* new Quaternion(0, 0, MathF.Sin(z * r), MathF.Cos(z * r));
	}
	public Vector3 eulerAngles
	{
		get
		{
			float m12 = 2 * (y * z - w * x);
			float ex = MathF.Asin(Mathf.Clamp(-m12, -1, 1)), ey, ez = 0;
			if (MathF.Abs(m12) < 0.9999f)
			{
				ey = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
				ez = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
			}
			else ey = MathF.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
			return new(Mathf.Repeat(ex * Mathf.Rad2Deg, 360), Mathf.Repeat(ey * Mathf.Rad2Deg, 360), Mathf.Repeat(ez * Mathf.Rad2Deg, 360));
		}
	}
	public static Quaternion AngleAxis(float angle, Vector3 axis)
	{
		var n = axis.normalized * MathF.Sin(angle * Mathf.Deg2Rad * 0.5f);
		return new(n.x, n.y, n.z, MathF.Cos(angle * Mathf.Deg2Rad * 0.5f));
	}
	public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
	public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
	{
		var f = forward.normalized;
		// A zero forward vector gives identity here without any message, where Unity also logs
		// that the viewing vector is zero.
		if (f == Vector3.zero) return identity;
		var r = Vector3.Cross(upwards, f).normalized;
		if (r == Vector3.zero) r = Vector3.Cross(Vector3.forward, f).normalized;
		var u = Vector3.Cross(f, r);
		float m00 = r.x, m10 = r.y, m20 = r.z, m01 = u.x, m11 = u.y, m21 = u.z, m02 = f.x, m12 = f.y, m22 = f.z, s;
		float tr = m00 + m11 + m22;
		if (tr > 0) { s = MathF.Sqrt(tr + 1) * 2; return new((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4); }
		if (m00 > m11 && m00 > m22) { s = MathF.Sqrt(1 + m00 - m11 - m22) * 2; return new(s / 4, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
		if (m11 > m22) { s = MathF.Sqrt(1 + m11 - m00 - m22) * 2; return new((m01 + m10) / s, s / 4, (m12 + m21) / s, (m02 - m20) / s); }
		s = MathF.Sqrt(1 + m22 - m00 - m11) * 2;
		return new((m02 + m20) / s, (m12 + m21) / s, s / 4, (m10 - m01) / s);
	}
}

public record struct Color(float r, float g, float b, float a)
{
	public Color(float r, float g, float b) : this(r, g, b, 1) { }
	public static Color red => new(1, 0, 0);
	public static Color green => new(0, 1, 0);
	public static Color white => new(1, 1, 1);
	public static Color yellow => new(1, 0.92156863f, 0.015686275f);
	public static Color magenta => new(1, 0, 1);
	public static Color clear => new(0, 0, 0, 0);
}

public struct Bounds
{
	public Vector3 center, extents;
	public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
	public Vector3 min => center - extents;
	public Vector3 max => center + extents;
	public bool Intersects(Bounds b) =>
		min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
	public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));
	public float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;
	public void Expand(float amount) => extents += Vector3.one * (amount * 0.5f);

	// Slab test: true when a ray from outside the box enters it; t is the entry distance, n the face normal.
	internal bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n)
	{
		float tmax = float.PositiveInfinity;
		t = float.NegativeInfinity;
		n = Vector3.zero;
		for (int i = 0; i < 3; i++)
		{
			if (MathF.Abs(d[i]) < 1e-8f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
			float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i], s = -1;
			if (t1 > t2) { (t1, t2) = (t2, t1); s = 1; }
			if (t1 > t) { t = t1; n = Vector3.zero; n[i] = s; }
			tmax = MathF.Min(tmax, t2);
			if (t > tmax) return false;
		}
		return t >= 0;
	}
}

public struct Ray
{
	public Vector3 origin, direction;
	public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
}

public static class Mathf
{
	public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;
	public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
	public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
	public static float Clamp01(float v) => Clamp(v, 0, 1);
	public static float Abs(float v) => MathF.Abs(v);
	public static int Min(int a, int b) => Math.Min(a, b);
	public static float Max(float a, float b) => MathF.Max(a, b);
	public static int Max(int a, int b) => Math.Max(a, b);
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	public static float Repeat(float t, float length) => Clamp(t - MathF.Floor(t / length) * length, 0, length);
	public static float Sign(float f) => f >= 0 ? 1 : -1;
}

public static class Random
{
	static System.Random s_r = new System.Random();
	/// <summary>
	/// NextDouble never returns 1, so this value lies in [0, 1), while Unity's Random.value can
	/// also return 1.
	/// </summary>
	public static float value => (float)s_r.NextDouble();
	/// <summary>
	/// For the same reason max itself is never returned here, unlike Unity, where the float range
	/// includes both ends.
	/// </summary>
	public static float Range(float min, float max) => min + (max - min) * value;
	public static int Range(int min, int max) => max <= min ? min : s_r.Next(min, max);
	public static Vector3 insideUnitSphere
	{
		get { Vector3 v; do v = new(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1); return v; }
	}
}
