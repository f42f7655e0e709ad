// Stand-in for the game engine (not the engine itself): 2D colliders, rays, gravity and trigger contacts,
// computed plainly from the objects' positions and scales.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;

		internal Vector2 center => transform.position;

		internal abstract bool Contains(Vector2 point);

		/// <summary>Distance along the unit direction where the ray enters, 0 when the origin is inside.</summary>
		internal abstract float? Entry(Vector2 origin, Vector2 direction);

		/// <summary>The nearest point of this collider to a point outside it.</summary>
		internal abstract Vector2 Closest(Vector2 point);
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float worldRadius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));

		internal override bool Contains(Vector2 point) => Vector2.Distance(point, center) <= worldRadius;

		internal override float? Entry(Vector2 origin, Vector2 direction)
		{
			if (Contains(origin)) return 0;
			Vector2 toCenter = center - origin;
			float along = toCenter.x * direction.x + toCenter.y * direction.y;
			float squared = worldRadius * worldRadius - (toCenter.x * toCenter.x + toCenter.y * toCenter.y - along * along);
			if (along < 0 || squared < 0) return null;
			return along - (float)Math.Sqrt(squared);
		}

		internal override Vector2 Closest(Vector2 point) => center + (point - center) * (worldRadius / Vector2.Distance(point, center));
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);

		internal Vector2 half => new Vector2(Math.Abs(size.x * transform.lossyScale.x) / 2, Math.Abs(size.y * transform.lossyScale.y) / 2);

		internal override bool Contains(Vector2 point) => Math.Abs(point.x - center.x) <= half.x && Math.Abs(point.y - center.y) <= half.y;

		internal override float? Entry(Vector2 origin, Vector2 direction)
		{
			float near = 0, far = float.MaxValue;
			float[] o = { origin.x - center.x, origin.y - center.y }, d = { direction.x, direction.y }, h = { half.x, half.y };
			for (int axis = 0; axis < 2; axis++)
			{
				if (d[axis] == 0)
				{
					if (Math.Abs(o[axis]) > h[axis]) return null;
					continue;
				}
				float t1 = (-h[axis] - o[axis]) / d[axis], t2 = (h[axis] - o[axis]) / d[axis];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			return near <= far ? near : null;
		}

		internal override Vector2 Closest(Vector2 point) => new Vector2(
			Math.Clamp(point.x, center.x - half.x, center.x + half.x), Math.Clamp(point.y, center.y - half.y, center.y + half.y));
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		/// <summary>
		/// angularVelocity is stored but never read in this stub, so bodies never turn, unlike
		/// Unity, which rotates a body by it each physics step.
		/// </summary>
		public float angularVelocity;
		public float gravityScale = 1;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public float distance;
	}

	public static class Physics2D
	{
		internal const float Gravity = 9.81f;
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		internal static IEnumerable<Collider2D> Colliders() =>
			Engine.Live().SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled);

		/// <summary>The nearest collider along the ray; a zero direction tests the origin only.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) =>
			RaycastAll(origin, direction, distance).FirstOrDefault();

		/// <summary>Every collider along the ray, nearest first.</summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
		{
			float length = direction.magnitude;
			var unit = length == 0 ? Vector2.zero : direction * (1 / length);
			var hits = new List<RaycastHit2D>();
			foreach (var collider in Colliders())
			{
				float? entry = length == 0 ? (collider.Contains(origin) ? 0 : null) : collider.Entry(origin, unit);
				if (entry is float d && d <= distance) hits.Add(new RaycastHit2D { collider = collider, distance = d });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		internal static bool Overlap(Collider2D a, Collider2D b)
		{
			if (a is CircleCollider2D circle) return b.Contains(circle.center) || Vector2.Distance(b.Closest(circle.center), circle.center) < circle.worldRadius;
			if (b is CircleCollider2D) return Overlap(b, a);
			var (boxA, boxB) = ((BoxCollider2D)a, (BoxCollider2D)b);
			return Math.Abs(boxA.center.x - boxB.center.x) < boxA.half.x + boxB.half.x && Math.Abs(boxA.center.y - boxB.center.y) < boxA.half.y + boxB.half.y;
		}

		/// <summary>Gravity on the bodies, then OnTriggerEnter2D for each new overlap of a trigger and a body.</summary>
		internal static void Step(float deltaTime)
		{
			foreach (var body in Engine.Live().SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
			{
				body.velocity.y -= Gravity * body.gravityScale * deltaTime;
				// Bodies move only by their velocity in this stub, and solid colliders never stop
				// or push them, unlike Unity, which resolves collisions between non-trigger
				// colliders.
				body.transform.position += (Vector3)(body.velocity * deltaTime);
			}
			var colliders = Colliders().ToList();
			var bodies = colliders.Select(c => c.GetComponent<Rigidbody2D>() != null).ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger)) continue;
					if (!bodies[i] && !bodies[j]) continue;
					if (!Overlap(a, b)) continue;
					now.Add((a, b));
					if (touching.Contains((a, b))) continue;
					// Only OnTriggerEnter2D is sent in this stub; Unity also sends OnTriggerStay2D
					// while a pair keeps overlapping and OnTriggerExit2D when it parts.
					Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
					Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
				}
			touching = now;
		}

		internal static void Reset() => touching.Clear();
	}
}
