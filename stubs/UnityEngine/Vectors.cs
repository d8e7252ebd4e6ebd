// Stand-in for UnityEngine (the engine, absent here): Vector2, Vector3, Vector4, Vector2Int and Quaternion, with real math.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Vector2 and Vector3 carry out their own arithmetic, normalizing and interpolation on float
	/// components, while Vector4, Vector2Int and Quaternion only hold, compare and print their
	/// components, without the operators or rotation math that Unity gives them. Equals on every
	/// type compares components exactly. Vector2 alone has an == here, which, as in Unity, treats
	/// vectors less than 0.00001 apart as equal; Vector3 has no == in this stub, unlike Unity.
	/// </summary>
	[Serializable]
	public struct Vector2 : IEquatable<Vector2>
	{
		const float kEpsilon = 0.00001f;

		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero => new Vector2(0f, 0f);
		public static Vector2 one => new Vector2(1f, 1f);
		public static Vector2 up => new Vector2(0f, 1f);
		public static Vector2 down => new Vector2(0f, -1f);
		public static Vector2 left => new Vector2(-1f, 0f);
		public static Vector2 right => new Vector2(1f, 0f);

		public float sqrMagnitude => x * x + y * y;
		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public float SqrMagnitude() => x * x + y * y;

		public Vector2 normalized
		{
			get { Vector2 v = this; v.Normalize(); return v; }
		}

		public void Normalize()
		{
			float mag = magnitude;
			if (mag > kEpsilon) { x /= mag; y /= mag; }
			else { x = 0f; y = 0f; }
		}

		public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
		public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
		public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}

		public static Vector2 Reflect(Vector2 inDirection, Vector2 inNormal)
		{
			return -2f * Dot(inNormal, inDirection) * inNormal + inDirection;
		}

		/// <summary>Critically damped move towards target over about smoothTime seconds, using Time.deltaTime.</summary>
		public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, float.PositiveInfinity, Time.deltaTime);
		}

		static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Math.Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float k = omega * deltaTime;
			float exp = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
			Vector2 change = current - target;
			float maxChange = maxSpeed * smoothTime;
			if (change.sqrMagnitude > maxChange * maxChange) change = change.normalized * maxChange;
			Vector2 goal = current - change;
			Vector2 temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * exp;
			Vector2 output = goal + (change + temp) * exp;
			// Do not overshoot the target.
			if (Dot(target - current, output - target) > 0f)
			{
				output = target;
				currentVelocity = deltaTime > 0f ? (output - target) / deltaTime : zero;
			}
			return output;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
		public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < kEpsilon * kEpsilon;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

		public bool Equals(Vector2 other) => x == other.x && y == other.y;
		public override bool Equals(object obj) => obj is Vector2 v && Equals(v);
		public override int GetHashCode() => HashCode.Combine(x, y);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
	}

	[Serializable]
	public struct Vector3 : IEquatable<Vector3>
	{
		const float kEpsilon = 0.00001f;

		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);
		public static Vector3 down => new Vector3(0f, -1f, 0f);
		public static Vector3 left => new Vector3(-1f, 0f, 0f);
		public static Vector3 right => new Vector3(1f, 0f, 0f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);

		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

		public Vector3 normalized
		{
			get { Vector3 v = this; v.Normalize(); return v; }
		}

		public void Normalize()
		{
			float mag = magnitude;
			if (mag > kEpsilon) { x /= mag; y /= mag; z /= mag; }
			else { x = 0f; y = 0f; z = 0f; }
		}

		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		/// <summary>Turns the direction by the angle between a and b and blends the lengths linearly.</summary>
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			float magA = a.magnitude, magB = b.magnitude;
			if (magA < kEpsilon || magB < kEpsilon) return Lerp(a, b, t);
			Vector3 da = a / magA, db = b / magB;
			float dot = Mathf.Clamp(Dot(da, db), -1f, 1f);
			float theta = (float)Math.Acos(dot) * t;
			Vector3 ortho = db - da * dot;
			if (ortho.sqrMagnitude < kEpsilon * kEpsilon)
			{
				if (dot > 0f) return Lerp(a, b, t);
				// Opposite directions: turn about any axis at right angles to a.
				ortho = Math.Abs(da.x) < 0.9f ? new Vector3(0f, -da.z, da.y) : new Vector3(-da.y, da.x, 0f);
			}
			ortho.Normalize();
			Vector3 dir = da * (float)Math.Cos(theta) + ortho * (float)Math.Sin(theta);
			return dir * (magA + (magB - magA) * t);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

		public bool Equals(Vector3 other) => x == other.x && y == other.y && z == other.z;
		public override bool Equals(object obj) => obj is Vector3 v && Equals(v);
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
	}

	[Serializable]
	public struct Vector4 : IEquatable<Vector4>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Vector4 one => new Vector4(1f, 1f, 1f, 1f);

		public bool Equals(Vector4 other) => x == other.x && y == other.y && z == other.z && w == other.w;
		public override bool Equals(object obj) => obj is Vector4 v && Equals(v);
		public override int GetHashCode() => HashCode.Combine(x, y, z, w);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
	}

	[Serializable]
	public struct Vector2Int : IEquatable<Vector2Int>
	{
		public int x;
		public int y;

		public Vector2Int(int x, int y) { this.x = x; this.y = y; }

		public bool Equals(Vector2Int other) => x == other.x && y == other.y;
		public override bool Equals(object obj) => obj is Vector2Int v && Equals(v);
		public override int GetHashCode() => HashCode.Combine(x, y);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1})", x, y);
	}

	[Serializable]
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
	}
}
