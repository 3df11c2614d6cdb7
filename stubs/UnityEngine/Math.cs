// Stand-in for Unity (UnityEngine): the math types, in Unity's conventions (left-handed,
// column vectors, Euler angles applied Z, then X, then Y). Not Unity's code.
using System;
using N = System.Numerics;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public static float Tan(float f) { return (float)Math.Tan(f); }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(Dot(this, this)); } }
		public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > 1e-5f ? v / m : zero; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }
		internal N.Vector3 n { get { return new N.Vector3(x, y, z); } }
		internal static Vector3 From(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
		public override string ToString() { return $"({x:F2}, {y:F2}, {z:F2})"; }
	}

	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z + w * w); } }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		internal N.Quaternion n { get { return new N.Quaternion(x, y, z, w); } }
		static Quaternion From(N.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }

		// Unity's Euler: Z first, then X, then Y; Numerics' yaw/pitch/roll is the same order
		public static Quaternion Euler(Vector3 e)
		{
			return From(N.Quaternion.CreateFromYawPitchRoll(e.y * Mathf.Deg2Rad, e.x * Mathf.Deg2Rad, e.z * Mathf.Deg2Rad));
		}

		public Vector3 eulerAngles
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, this, Vector3.one);
				double ex = Math.Asin(Math.Max(-1, Math.Min(1, -m.m12))), ey, ez;
				if (Math.Abs(m.m12) < 0.99999f)
				{
					ey = Math.Atan2(m.m02, m.m22);
					ez = Math.Atan2(m.m10, m.m11);
				}
				else
				{
					ey = Math.Atan2(-m.m20, m.m00);
					ez = 0;
				}
				return new Vector3(Angle(ex), Angle(ey), Angle(ez));
			}
			set { this = Euler(value); }
		}

		static float Angle(double rad)
		{
			float deg = (float)(rad * 180.0 / Math.PI);
			return deg < 0 ? deg + 360 : deg;
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 z = Vector3.Normalize(forward);
			Vector3 x = Vector3.Normalize(Vector3.Cross(upwards, z));
			Vector3 y = Vector3.Cross(z, x);
			// Numerics' matrices take row vectors: its rows are our columns
			N.Matrix4x4 r = new N.Matrix4x4(x.x, x.y, x.z, 0, y.x, y.y, y.z, 0, z.x, z.y, z.z, 0, 0, 0, 0, 1);
			return From(N.Quaternion.Normalize(N.Quaternion.CreateFromRotationMatrix(r)));
		}

		public static Quaternion Inverse(Quaternion q) { return From(N.Quaternion.Inverse(q.n)); }
		public static Quaternion operator *(Quaternion a, Quaternion b) { return From(a.n * b.n); }
		public static Vector3 operator *(Quaternion q, Vector3 v) { return Vector3.From(N.Vector3.Transform(v.n, q.n)); }
	}

	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 }; } }

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 x = q * new Vector3(s.x, 0, 0), y = q * new Vector3(0, s.y, 0), z = q * new Vector3(0, 0, s.z);
			return new Matrix4x4
			{
				m00 = x.x, m01 = y.x, m02 = z.x, m03 = pos.x,
				m10 = x.y, m11 = y.y, m12 = z.y, m13 = pos.y,
				m20 = x.z, m21 = y.z, m22 = z.z, m23 = pos.z,
				m33 = 1
			};
		}

		N.Matrix4x4 n
		{
			get { return new N.Matrix4x4(m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33); }
		}

		static Matrix4x4 From(N.Matrix4x4 m)
		{
			return new Matrix4x4
			{
				m00 = m.M11, m01 = m.M12, m02 = m.M13, m03 = m.M14,
				m10 = m.M21, m11 = m.M22, m12 = m.M23, m13 = m.M24,
				m20 = m.M31, m21 = m.M32, m22 = m.M33, m23 = m.M34,
				m30 = m.M41, m31 = m.M42, m32 = m.M43, m33 = m.M44
			};
		}

		public Matrix4x4 inverse
		{
			get
			{
				N.Matrix4x4 inv;
				return N.Matrix4x4.Invert(n, out inv) ? From(inv) : new Matrix4x4();
			}
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) { return From(a.n * b.n); }

		public void SetRow(int i, Vector4 v)
		{
			switch (i)
			{
				case 0: m00 = v.x; m01 = v.y; m02 = v.z; m03 = v.w; break;
				case 1: m10 = v.x; m11 = v.y; m12 = v.z; m13 = v.w; break;
				case 2: m20 = v.x; m21 = v.y; m22 = v.z; m23 = v.w; break;
				case 3: m30 = v.x; m31 = v.y; m32 = v.z; m33 = v.w; break;
				default: throw new IndexOutOfRangeException("Invalid row index!");
			}
		}

		internal Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}
}
