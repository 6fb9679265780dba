// Stand-in for Unity's math types (UnityEngine, Unity 4 API shape): only the members that the
// scripts and the example call. System.Numerics does the rotation work underneath.
using System;
using Num = System.Numerics;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? new Vector2(x / m, y / m) : new Vector2(); } }
		public static Vector2 operator * (Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public override string ToString () { return string.Format("({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		/// <summary>
		/// Any index other than 0 or 1 gives z in this stub, unlike Unity, which throws for an
		/// index outside 0 to 2.
		/// </summary>
		public float this [int i] { get { return i == 0 ? x : i == 1 ? y : z; } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this * (1 / m) : zero; } }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static bool operator == (Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }
		public static float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static float Dot (Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01(t); }
		public override string ToString () { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
		internal Num.Vector3 N { get { return new Num.Vector3(x, y, z); } }
		internal static Vector3 From (Num.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
		Num.Quaternion N { get { return new Num.Quaternion(x, y, z, w); } }
		static Quaternion From (Num.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }

		public static Quaternion AngleAxis (float angle, Vector3 axis) { return From(Num.Quaternion.CreateFromAxisAngle(Num.Vector3.Normalize(axis.N), angle * Mathf.Deg2Rad)); }
		// Unity turns about z first, then x, then y.
		public static Quaternion Euler (float x, float y, float z) { return AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, Vector3.forward); }
		public static Quaternion Euler (Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }
		public static Quaternion Inverse (Quaternion q) { return From(Num.Quaternion.Inverse(q.N)); }
		internal Quaternion normalized { get { return From(Num.Quaternion.Normalize(N)); } }
		public static Quaternion Lerp (Quaternion a, Quaternion b, float t) { return From(Num.Quaternion.Lerp(a.N, b.N, Mathf.Clamp01(t))); }
		public static Quaternion operator * (Quaternion a, Quaternion b) { return From(a.N * b.N); }
		public static Vector3 operator * (Quaternion q, Vector3 v) { return Vector3.From(Num.Vector3.Transform(v.N, q.N)); }

		public static Quaternion LookRotation (Vector3 forward, Vector3 upwards)
		{
			Num.Vector3 z = Num.Vector3.Normalize(forward.N), x = Num.Vector3.Normalize(Num.Vector3.Cross(upwards.N, z)), y = Num.Vector3.Cross(z, x);
			return From(Num.Quaternion.CreateFromRotationMatrix(new Num.Matrix4x4(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1)));
		}

		// Read back from the turned axes: pitch from forward's height, yaw from its heading, roll
		// from right and up; at a straight up or down pitch the roll is taken as 0.
		public Vector3 eulerAngles
		{
			get
			{
				Vector3 f = this * Vector3.forward, r = this * new Vector3(1, 0, 0), u = this * Vector3.up;
				double pitch = Math.Asin(Math.Max(-1, Math.Min(1, -f.y)));
				bool straight = Math.Abs(f.y) > 0.99999f;
				return new Vector3(Degrees(pitch), Degrees(straight ? Math.Atan2(-r.z, r.x) : Math.Atan2(f.x, f.z)), Degrees(straight ? 0 : Math.Atan2(r.y, u.y)));
			}
		}

		static float Degrees (double radians)
		{
			float d = (float)(radians * Mathf.Rad2Deg) % 360;
			return d < 0 ? d + 360 : d;
		}
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity, Deg2Rad = (float)(Math.PI / 180), Rad2Deg = (float)(180 / Math.PI);

		public static float Abs (float f) { return Math.Abs(f); }
		public static float Ceil (float f) { return (float)Math.Ceiling(f); }
		public static float Sin (float f) { return (float)Math.Sin(f); }
		public static float Min (float a, float b) { return Math.Min(a, b); }
		public static float Max (float a, float b) { return Math.Max(a, b); }
		public static float Clamp (float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
		public static float Clamp01 (float value) { return Clamp(value, 0, 1); }
		public static float Lerp (float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Ray
	{
		public Vector3 origin;
		Vector3 dir;

		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
	}

	public struct RaycastHit
	{
		public float distance;
		public Vector3 point;
		public Collider collider;
	}

	public struct Bounds
	{
		public Vector3 center, extents;

		public Bounds (Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public bool Intersects (Bounds b)
		{
			for (int i = 0; i < 3; i++) if (Math.Abs(center[i] - b.center[i]) > extents[i] + b.extents[i]) return false;
			return true;
		}
	}
}
