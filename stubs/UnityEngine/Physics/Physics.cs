// Stand-in for the engine's physics queries and contact messages: rays, sphere casts and overlaps are answered
// from the enabled colliders' axis-aligned world bounds, honouring layer masks and triggers; each frame
// Simulate() sends OnTrigger*/OnCollision* messages from bounds overlap. No forces, no collision response.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform => collider != null ? collider.transform : null;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
		public float separation;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;

		public GameObject gameObject => collider != null ? collider.gameObject : null;
		public Transform transform => collider != null ? collider.transform : null;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	public struct LayerMask
	{
		// The project's layers: the engine's built-in ones and those the game names.
		static readonly string[] names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Collision", "Tile_Collision", "GridCollision", "Tile_GridCollision", "Enemies", "Enemies_Nokill",
			"StaticEnemy", "Player", "CrossableCols", "GeyserCast", "Laser", "AimingAssist", "PlayerZone",
			"Targetable", "Collectable", "Splashers", "LEVEL_ART", "LEVEL_ART_FOREGROUND", "Goombase"
		};

		int mask;

		public int value
		{
			get { return mask; }
			set { mask = value; }
		}

		public static implicit operator int(LayerMask m) => m.mask;
		public static implicit operator LayerMask(int m) => new LayerMask { mask = m };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			return System.Array.IndexOf(names, layerName);
		}

		public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] : "";
	}

	public static class Physics
	{
		/// <summary>
		/// Only kept to be read and set: no body here ever falls, whereas Unity applies gravity to
		/// every non-kinematic rigidbody that uses it.
		/// </summary>
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers = true;

		// Contacts closer than this count as touching, as the engine's contact offset does.
		const float ContactOffset = 0.01f;

		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

		public static void IgnoreCollision(Collider collider1, Collider collider2) => IgnoreCollision(collider1, collider2, true);

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (ignore)
			{
				// A pair stays ignored here until it is cleared, unlike Unity, which also drops
				// the pair when either collider is deactivated.
				ignored.Add((collider1, collider2));
				ignored.Add((collider2, collider1));
			}
			else
			{
				ignored.Remove((collider1, collider2));
				ignored.Remove((collider2, collider1));
			}
		}

		static bool Ignored(Collider a, Collider b) => ignored.Contains((a, b));

		internal static List<Collider> ActiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components)
					if (c is Collider col && col.enabled && !col.destroyed)
						list.Add(col);
			}
			return list;
		}

		static IEnumerable<Collider> Queried(int layerMask)
		{
			foreach (Collider c in ActiveColliders())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger))
					yield return c;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
			=> SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);

		// The cast sphere is swept against each box grown by its radius; a collider the sphere (or the ray's
		// origin) already overlaps is not reported, as in the engine.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
				return false;
			bool found = false;
			foreach (Collider c in Queried(layerMask))
			{
				Bounds b = c.bounds;
				if (radius > 0f ? (Closest(b, origin) - origin).sqrMagnitude < radius * radius : Inside(b, origin))
					continue;
				float t;
				int axis;
				if (!Slab(origin, dir, b.min - Vector3.one * radius, b.max + Vector3.one * radius, out t, out axis) || t > maxDistance)
					continue;
				if (found && t >= hitInfo.distance)
					continue;
				Vector3 centre = origin + dir * t;
				Vector3 n = Vector3.zero;
				n[axis] = dir[axis] > 0f ? -1f : 1f;
				hitInfo.point = radius > 0f ? Closest(b, centre) : centre;
				hitInfo.normal = n;
				hitInfo.distance = t;
				hitInfo.collider = c;
				found = true;
			}
			return found;
		}

		// Entry distance of the ray into the box and the axis of the face it enters by.
		static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tNear, out int axis)
		{
			tNear = 0f;
			axis = 0;
			float tFar = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < min[i] || o[i] > max[i])
						return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i];
				float t2 = (max[i] - o[i]) / d[i];
				if (t1 > t2)
				{
					float s = t1;
					t1 = t2;
					t2 = s;
				}
				if (t1 > tNear)
				{
					tNear = t1;
					axis = i;
				}
				tFar = Mathf.Min(tFar, t2);
				if (tNear > tFar)
					return false;
			}
			return true;
		}

		static bool Inside(Bounds b, Vector3 p)
		{
			for (int k = 0; k < 3; k++)
				if (p[k] <= b.min[k] || p[k] >= b.max[k])
					return false;
			return true;
		}

		static Vector3 Closest(Bounds b, Vector3 p) => Vector3.Max(b.min, Vector3.Min(b.max, p));

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Queried(layerMask))
				if ((Closest(c.bounds, position) - position).sqrMagnitude <= radius * radius)
					list.Add(c);
			return list.ToArray();
		}

		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
		{
			Collider[] all = OverlapSphere(position, radius, layerMask);
			int n = Mathf.Min(all.Length, results.Length);
			System.Array.Copy(all, results, n);
			return n;
		}

		// Called by the frame loop once per frame before Update.
		internal static void Simulate()
		{
			// Contact messages are sent exactly once per frame in this stub, whereas Unity sends
			// them after each fixed physics step, which can happen zero or several times in one
			// frame.
			List<Collider> all = ActiveColliders();
			Bounds[] bounds = new Bounds[all.Count];
			Rigidbody[] bodies = new Rigidbody[all.Count];
			for (int i = 0; i < all.Count; i++)
			{
				bounds[i] = all[i].bounds;
				bodies[i] = all[i].attachedRigidbody;
			}

			Dictionary<(Collider, Collider), bool> now = new Dictionary<(Collider, Collider), bool>();
			List<System.Action> messages = new List<System.Action>();
			for (int i = 0; i < all.Count; i++)
			{
				if (bodies[i] == null)
					continue;
				for (int j = 0; j < all.Count; j++)
				{
					if (i == j || (bodies[j] != null && j < i) || bodies[i] == bodies[j])
						continue;
					Collider a = all[i], b = all[j];
					if (Ignored(a, b))
						continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && bodies[i].isKinematic && (bodies[j] == null || bodies[j].isKinematic))
						continue;
					Bounds ba = bounds[i], bb = bounds[j];
					if (!Overlap(ba, bb, trigger ? 0f : ContactOffset))
						continue;
					(Collider, Collider) key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					now[key] = trigger;
					string phase = touching.ContainsKey(key) ? "Stay" : "Enter";
					if (trigger)
					{
						messages.Add(() => Send(a, "OnTrigger" + phase, b));
						messages.Add(() => Send(b, "OnTrigger" + phase, a));
					}
					else
					{
						Vector3 rel = bodies[i].velocity - (bodies[j] != null ? bodies[j].velocity : Vector3.zero);
						messages.Add(() => Send(a, "OnCollision" + phase, MakeCollision(a, b, ba, bb, rel)));
						messages.Add(() => Send(b, "OnCollision" + phase, MakeCollision(b, a, bb, ba, -rel)));
					}
				}
			}

			// The engine sends no exit for a collider that was disabled, deactivated or destroyed while touching.
			HashSet<Collider> live = new HashSet<Collider>(all);
			foreach (KeyValuePair<(Collider, Collider), bool> pair in touching)
			{
				Collider a = pair.Key.Item1, b = pair.Key.Item2;
				if (now.ContainsKey(pair.Key) || !live.Contains(a) || !live.Contains(b))
					continue;
				string exit = pair.Value ? "OnTriggerExit" : "OnCollisionExit";
				messages.Add(() => Send(a, exit, pair.Value ? (object)b : MakeCollision(a, b, a.bounds, b.bounds, Vector3.zero)));
				messages.Add(() => Send(b, exit, pair.Value ? (object)a : MakeCollision(b, a, b.bounds, a.bounds, Vector3.zero)));
			}
			touching = now;

			foreach (System.Action m in messages)
				m();
		}

		static bool Overlap(Bounds a, Bounds b, float margin)
		{
			for (int k = 0; k < 3; k++)
				if (a.min[k] > b.max[k] + margin || b.min[k] > a.max[k] + margin)
					return false;
			return true;
		}

		// The contact normal points from the other collider towards this one, along the axis of least overlap.
		static Collision MakeCollision(Collider self, Collider other, Bounds bs, Bounds bo, Vector3 relativeVelocity)
		{
			Vector3 min = Vector3.Max(bs.min, bo.min), max = Vector3.Min(bs.max, bo.max);
			int axis = 0;
			float least = float.PositiveInfinity;
			for (int k = 0; k < 3; k++)
			{
				float depth = Mathf.Min(bs.max[k] - bo.min[k], bo.max[k] - bs.min[k]);
				if (depth < least)
				{
					least = depth;
					axis = k;
				}
			}
			Vector3 n = Vector3.zero;
			n[axis] = bs.center[axis] >= bo.center[axis] ? 1f : -1f;
			ContactPoint p = new ContactPoint { point = (min + max) * 0.5f, normal = n, thisCollider = self, otherCollider = other, separation = -least };
			return new Collision { collider = other, contacts = new[] { p }, relativeVelocity = relativeVelocity };
		}

		// Contact messages go to the collider's object and, when it differs, to its rigidbody's object.
		static void Send(Collider to, string message, object argument)
		{
			if (to.destroyed || to.gameObject == null || !to.gameObject.activeInHierarchy)
				return;
			Engine.SendToObject(to.gameObject, message, argument);
			Rigidbody body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject)
				Engine.SendToObject(body.gameObject, message, argument);
		}
	}
}
