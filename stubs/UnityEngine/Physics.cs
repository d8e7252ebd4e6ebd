// Stand-in for UnityEngine (the engine, absent here): 2D colliders, rigidbodies and Physics2D. Each fixed step moves the
// bodies by their velocity and sends the trigger messages; queries are answered from the colliders' boxes. No contacts,
// walls, gravity or drag are solved.
using System;
using System.Collections.Generic;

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

	/// <summary>A body's motion state: each fixed step moves it by its velocity; position is the transform's.</summary>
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

	/// <summary>The 2D physics world. Queries are answered from the boxes of the enabled colliders on active objects whose
	/// layer is in the mask, triggers included, and a query meets a collider it starts inside. Angles are taken as 0.</summary>
	public static class Physics2D
	{
		// The pairs (trigger involved) that overlapped at the last fixed step.
		static HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
		{
			return Cast(start, Vector2.zero, end - start, (end - start).magnitude, layerMask);
		}

		public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
		{
			return Cast(origin, size, direction, distance, layerMask);
		}

		public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask)
		{
			Collider2D[] all = OverlapBoxAll(point, size, angle, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask)
		{
			Bounds box = new Bounds(point, size);
			return Colliders(layerMask).FindAll(c => Overlaps(c.bounds, box)).ToArray();
		}

		/// <summary>Fills <paramref name="results"/> with as many overlapping colliders as it holds, and returns that count.</summary>
		public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask)
		{
			Collider2D[] all = OverlapBoxAll(point, size, angle, layerMask);
			int count = Math.Min(all.Length, results.Length);
			Array.Copy(all, results, count);
			return count;
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
		{
			Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
		{
			return Colliders(layerMask).FindAll(c => ((Vector2)c.bounds.ClosestPoint(point) - point).sqrMagnitude <= radius * radius).ToArray();
		}

		/// <summary>No contacts are simulated, so there is nothing to ignore.</summary>
		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore) { }

		public static bool IsTouching(Collider2D collider1, Collider2D collider2)
		{
			return Active(collider1) && Active(collider2) && Overlaps(collider1.bounds, collider2.bounds);
		}

		/// <summary>Enabled, on an active live object.</summary>
		static bool Active(Collider2D c)
		{
			return c && c.enabled && c.gameObject.IsLive && c.gameObject.activeInHierarchy;
		}

		/// <summary>The enabled colliders on active live objects whose layer is in the mask, in creation order.</summary>
		static List<Collider2D> Colliders(int layerMask)
		{
			var found = new List<Collider2D>();
			foreach (Object o in Lifecycle.FindObjects(typeof(Collider2D), false))
			{
				var c = (Collider2D)o;
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) found.Add(c);
			}
			return found;
		}

		/// <summary>Whether two boxes overlap in x and y (touching counts).</summary>
		static bool Overlaps(Bounds a, Bounds b)
		{
			return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
		}

		/// <summary>The nearest collider met by a box of <paramref name="size"/> (a point when zero) moved from
		/// <paramref name="origin"/> along <paramref name="direction"/> for <paramref name="distance"/>. A collider the
		/// box starts in is met at the origin, with the normal facing back along the move.</summary>
		static RaycastHit2D Cast(Vector2 origin, Vector2 size, Vector2 direction, float distance, int layerMask)
		{
			Vector2 dir = direction.normalized;
			RaycastHit2D nearest = default(RaycastHit2D);
			float nearestEnter = float.PositiveInfinity;
			foreach (Collider2D c in Colliders(layerMask))
			{
				// The collider's box grown by half the cast box: the box's centre meets it where the box would.
				Bounds b = c.bounds;
				Vector2 lo = (Vector2)b.min - size * 0.5f, hi = (Vector2)b.max + size * 0.5f;
				float enter = 0f, exit = distance;
				Vector2 normal = -dir;
				if (!Slab(origin.x, dir.x, lo.x, hi.x, new Vector2(-Math.Sign(dir.x), 0f), ref enter, ref exit, ref normal)
					|| !Slab(origin.y, dir.y, lo.y, hi.y, new Vector2(0f, -Math.Sign(dir.y)), ref enter, ref exit, ref normal)
					|| enter >= nearestEnter)
					continue;
				nearestEnter = enter;
				nearest = new RaycastHit2D { collider = c, normal = normal, point = b.ClosestPoint(origin + dir * enter) };
			}
			return nearest;
		}

		/// <summary>Narrows [enter, exit] to where the moving point lies between lo and hi on one axis; false when it never does.</summary>
		static bool Slab(float origin, float dir, float lo, float hi, Vector2 side, ref float enter, ref float exit, ref Vector2 normal)
		{
			if (dir == 0f) return origin >= lo && origin <= hi;
			float t0 = (lo - origin) / dir, t1 = (hi - origin) / dir;
			if (t0 > t1) (t0, t1) = (t1, t0);
			if (t0 > enter)
			{
				enter = t0;
				normal = side;
			}
			exit = Math.Min(exit, t1);
			return enter <= exit;
		}

		/// <summary>One fixed step: every body on an active object moves by its velocity, then each pair of colliders
		/// on different bodies, one of them a trigger, gets OnTriggerEnter2D when it begins to overlap, OnTriggerStay2D
		/// while it overlaps and OnTriggerExit2D when it stops or one of them is disabled.</summary>
		internal static void Simulate()
		{
			foreach (Object o in Lifecycle.FindObjects(typeof(Rigidbody2D), false))
			{
				var body = (Rigidbody2D)o;
				body.position += body.velocity * Time.fixedDeltaTime;
			}
			var touching = new HashSet<(Collider2D, Collider2D)>();
			List<Collider2D> all = Colliders(~0);
			List<Rigidbody2D> bodies = all.ConvertAll(Body);
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
					if ((all[i].isTrigger || all[j].isTrigger) && bodies[i] != bodies[j] && Overlaps(all[i].bounds, all[j].bounds))
						touching.Add((all[i], all[j]));
			foreach ((Collider2D a, Collider2D b) in touching)
				SendTrigger(a, b, s_Touching.Remove((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			foreach ((Collider2D a, Collider2D b) in s_Touching) SendTrigger(a, b, "OnTriggerExit2D");
			s_Touching = touching;
		}

		/// <summary>The body a collider moves with: on its object or the nearest parent.</summary>
		static Rigidbody2D Body(Collider2D c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				Rigidbody2D body = t.GetComponent<Rigidbody2D>();
				if (body) return body;
			}
			return null;
		}

		/// <summary>Sends a trigger message to the scripts of both live objects, each with the other's collider.</summary>
		static void SendTrigger(Collider2D a, Collider2D b, string message)
		{
			foreach ((Collider2D to, Collider2D other) in new[] { (a, b), (b, a) })
			{
				if (to && to.gameObject.IsLive) Lifecycle.SendToScripts(to.gameObject, message, other);
			}
		}
	}
}
