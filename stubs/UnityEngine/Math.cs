// Stand-in for the Unity engine: it renders nothing. The value types, with the members that the
// scripts, the example and the tests call, computed as the engine documents them.
using System;
namespace UnityEngine
{
	public enum Space { World }
	public enum PrimitiveType { Cube, Quad }
	public enum RenderTextureFormat { Default, Depth }
	public enum TextureFormat { ARGB32 }
	public enum TextureWrapMode { Repeat }
	public enum CameraClearFlags { SolidColor }

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3 (0f, 0f, 0f);
		public static Vector3 one => new Vector3 (1f, 1f, 1f);
		public static Vector3 up => new Vector3 (0f, 1f, 0f);
		public static Vector3 forward => new Vector3 (0f, 0f, 1f);
		public float magnitude => MathF.Sqrt (Dot (this, this));
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
		public static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static Vector3 Scale (Vector3 a, Vector3 b) => new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator - (Vector3 a) => new Vector3 (-a.x, -a.y, -a.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static Vector3 operator * (float d, Vector3 a) => a * d;
		public static Vector3 operator / (Vector3 a, float d) => new Vector3 (a.x / d, a.y / d, a.z / d);
	}

	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4 (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color (1f, 1f, 1f, 1f);
		public static implicit operator Color (Vector4 v) => new Color (v.x, v.y, v.z, v.w);
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion (0f, 0f, 0f, 1f);
		public static Quaternion Inverse (Quaternion q) => new Quaternion (-q.x, -q.y, -q.z, q.w);
		public static Quaternion AngleAxis (float angle, Vector3 axis)
		{
			float half = angle * MathF.PI / 360f;
			Vector3 v = axis.normalized * MathF.Sin (half);
			return new Quaternion (v.x, v.y, v.z, MathF.Cos (half));
		}
		// The engine turns about z first, then x, then y.
		public static Quaternion Euler (Vector3 euler) => AngleAxis (euler.y, Vector3.up) * AngleAxis (euler.x, new Vector3 (1f, 0f, 0f)) * AngleAxis (euler.z, Vector3.forward);
		public static Quaternion LookRotation (Vector3 forward)
		{
			Vector3 z = forward.normalized;
			Vector3 x = Vector3.Cross (Vector3.up, z).normalized;
			if (x.magnitude < 0.5f)
				x = new Vector3 (1f, 0f, 0f);
			Vector3 y = Vector3.Cross (z, x);
			float trace = x.x + y.y + z.z;
			if (trace > 0f) {
				float s = MathF.Sqrt (trace + 1f) * 2f;
				return new Quaternion ((y.z - z.y) / s, (z.x - x.z) / s, (x.y - y.x) / s, 0.25f * s);
			}
			if (x.x > y.y && x.x > z.z) {
				float s = MathF.Sqrt (1f + x.x - y.y - z.z) * 2f;
				return new Quaternion (0.25f * s, (y.x + x.y) / s, (z.x + x.z) / s, (y.z - z.y) / s);
			}
			if (y.y > z.z) {
				float s = MathF.Sqrt (1f + y.y - x.x - z.z) * 2f;
				return new Quaternion ((y.x + x.y) / s, 0.25f * s, (z.y + y.z) / s, (z.x - x.z) / s);
			}
			float t = MathF.Sqrt (1f + z.z - x.x - y.y) * 2f;
			return new Quaternion ((z.x + x.z) / t, (z.y + y.z) / t, 0.25f * t, (x.y - y.x) / t);
		}
		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross (u, v);
			return v + q.w * t + Vector3.Cross (u, t);
		}
	}

	public struct Matrix4x4
	{
		float[] m;
		public static Matrix4x4 identity
		{
			get {
				Matrix4x4 r = new Matrix4x4 { m = new float[16] };
				r.m[0] = r.m[5] = r.m[10] = r.m[15] = 1f;
				return r;
			}
		}
		// Writing copies the array first, so a copy of the matrix keeps its own values.
		public float this [int row, int column]
		{
			get => m == null ? 0f : m[row * 4 + column];
			set { m = m == null ? new float[16] : (float[])m.Clone (); m[row * 4 + column] = value; }
		}
		internal static Matrix4x4 Rows (params float[] values) => new Matrix4x4 { m = values };
		public static Matrix4x4 operator * (Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4 { m = new float[16] };
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						r.m[i * 4 + j] += a[i, k] * b[k, j];
			return r;
		}
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Plane
	{
		public Vector3 normal;
		public float distance;
		public Plane (Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot (normal, inPoint); }
	}

	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds (Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
	}

	public static class GeometryUtility
	{
		// The six planes of an orthographic camera's view box, facing inwards: left, right,
		// bottom, top, near, far.
		public static Plane[] CalculateFrustumPlanes (Camera camera)
		{
			// The camera's orthographic flag is never read, so a perspective camera also gets a
			// box here. Unity builds the planes from the camera's real projection.
			Transform t = camera.transform;
			Vector3 p = t.position, f = t.forward, u = t.rotation * Vector3.up, r = Vector3.Cross (u, f);
			float h = camera.orthographicSize, w = h * camera.aspect;
			return new Plane[] {
				new Plane (r, p - r * w), new Plane (-r, p + r * w),
				new Plane (u, p - u * h), new Plane (-u, p + u * h),
				new Plane (f, p + f * camera.nearClipPlane), new Plane (-f, p + f * camera.farClipPlane)
			};
		}
		public static bool TestPlanesAABB (Plane[] planes, Bounds bounds)
		{
			foreach (Plane plane in planes) {
				Vector3 n = plane.normal, e = bounds.extents;
				float reach = MathF.Abs (n.x) * e.x + MathF.Abs (n.y) * e.y + MathF.Abs (n.z) * e.z;
				if (Vector3.Dot (n, bounds.center) + plane.distance < -reach)
					return false;
			}
			return true;
		}
	}
}
