// Stand-in for UnityEngine (the engine, absent here): 2D colliders, rigidbodies and Physics2D. The physics world is not
// simulated: colliders and bodies keep the values set on them, and Physics2D queries find nothing.
using System;

namespace UnityEngine
{
	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		public bool isTrigger { get; set; }

		/// <summary>World-space box of the shape; a shapeless collider is a point at its offset.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);

		/// <summary>The box around offset, through the transform's position and scale.</summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 a = transform.TransformPoint(offset - size * 0.5f), b = transform.TransformPoint(offset + size * 0.5f);
				return new Bounds((a + b) * 0.5f, new Vector3(Math.Abs(b.x - a.x), Math.Abs(b.y - a.y), 0f));
			}
		}
	}

	/// <summary>A body's motion state. Without a simulation nothing integrates the velocity; position is the transform's.</summary>
	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }

		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		/// <summary>A sleeping body is at rest, so its velocity is cleared.</summary>
		public void Sleep()
		{
			velocity = Vector2.zero;
		}

		/// <summary>The body's mass is 1 (nothing sets it), so an impulse adds itself to the velocity and a force
		/// adds its effect over one fixed step.</summary>
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			velocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }

		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	/// <summary>Queries of the 2D physics world. No world is simulated, so they hit nothing.</summary>
	public static class Physics2D
	{
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) { return default(RaycastHit2D); }

		public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
		{
			return default(RaycastHit2D);
		}

		public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask) { return null; }

		public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask) { return new Collider2D[0]; }

		public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask) { return 0; }

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) { return null; }

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) { return new Collider2D[0]; }

		/// <summary>No contacts are simulated, so there is nothing to ignore.</summary>
		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore) { }

		public static bool IsTouching(Collider2D collider1, Collider2D collider2) { return false; }
	}
}
