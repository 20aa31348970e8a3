// Part of the engine stand-in: the per-frame systems of the player loop (Engine.Step calls Step once a frame after the
// coroutines): plain physics (Rigidbody motion, BoxCollider overlaps), NavMeshAgent motion and animation clips.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class EngineSystems
	{
		struct Box { public BoxCollider col; public Rigidbody rb; public Vector3 min, max; }

		// Collider pairs (instance ids) that touched last frame: a message goes out only when a pair starts to touch.
		static HashSet<long> touching = new HashSet<long>();

		internal static void Reset()
		{
			touching.Clear();
			RenderTexture.active = null;
		}

		internal static void Step(float dt)
		{
			var bodies = new List<Rigidbody>();
			var agents = new List<NavMeshAgent>();
			var animations = new List<Behaviour>();
			var colliders = new List<BoxCollider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Component)))
			{
				if (o is Rigidbody rb) bodies.Add(rb);
				else if (o is NavMeshAgent a) agents.Add(a);
				else if (o is Animation || o is Animator) animations.Add((Behaviour)o);
				else if (o is BoxCollider c) colliders.Add(c);
			}
			foreach (Rigidbody rb in bodies) if (rb) rb.Step(dt);
			foreach (NavMeshAgent a in agents) if (a && a.isActiveAndEnabled) a.Step(dt);
			foreach (Behaviour b in animations)
			{
				if (!b || !b.isActiveAndEnabled) continue;
				if (b is Animation an) an.playback.Advance(dt, an.gameObject);
				else ((Animator)b).playback.Advance(dt, b.gameObject);
			}
			Collide(colliders);
		}

		// Boxes are compared as world axis-aligned boxes, sorted along x and swept, so ~200 colliders stay cheap.
		static void Collide(List<BoxCollider> colliders)
		{
			var boxes = new List<Box>();
			foreach (BoxCollider c in colliders)
			{
				if (!c || !c.enabled || !c.gameObject.activeInHierarchy) continue;   // an animation event may have hidden it
				var b = new Box { col = c, rb = c.attachedRigidbody };
				c.WorldBox(out b.min, out b.max);
				boxes.Add(b);
			}
			boxes.Sort((p, q) => p.min.x.CompareTo(q.min.x));
			var now = new HashSet<long>();
			var starting = new List<KeyValuePair<Box, Box>>();
			for (int i = 0; i < boxes.Count; i++)
			{
				Box a = boxes[i];
				for (int j = i + 1; j < boxes.Count && boxes[j].min.x <= a.max.x; j++)
				{
					Box b = boxes[j];
					if (a.min.y > b.max.y || b.min.y > a.max.y || a.min.z > b.max.z || b.min.z > a.max.z) continue;
					if (a.rb == b.rb) continue;   // no body, or the parts of one body
					bool trigger = a.col.isTrigger || b.col.isTrigger;
					// Triggers need a Rigidbody on one side; collisions need one that is not kinematic.
					if (!trigger && !((a.rb && !a.rb.isKinematic) || (b.rb && !b.rb.isKinematic))) continue;
					int ia = a.col.GetInstanceID(), ib = b.col.GetInstanceID();
					long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
					now.Add(key);
					if (!touching.Contains(key)) starting.Add(new KeyValuePair<Box, Box>(a, b));
				}
			}
			touching = now;
			foreach (var pair in starting)
			{
				Box a = pair.Key, b = pair.Value;
				if (a.col.isTrigger || b.col.isTrigger)
				{
					Send(a, "OnTriggerEnter", b.col);
					Send(b, "OnTriggerEnter", a.col);
				}
				else
				{
					Send(a, "OnCollisionEnter", Hit(a, b));
					Send(b, "OnCollisionEnter", Hit(b, a));
				}
			}
		}

		// The collision as `self` sees it: one contact in the middle of the overlap, its normal pointing from the other
		// box to this one along the axis of least overlap.
		static Collision Hit(Box self, Box other)
		{
			Vector3 lo = Vector3.Max(self.min, other.min), hi = Vector3.Min(self.max, other.max);
			Vector3 depth = hi - lo, away = (self.min + self.max) - (other.min + other.max);
			Vector3 normal;
			if (depth.x <= depth.y && depth.x <= depth.z) normal = new Vector3(away.x < 0f ? -1f : 1f, 0f, 0f);
			else if (depth.y <= depth.z) normal = new Vector3(0f, away.y < 0f ? -1f : 1f, 0f);
			else normal = new Vector3(0f, 0f, away.z < 0f ? -1f : 1f);
			var contact = new ContactPoint { m_Point = (lo + hi) * 0.5f, m_Normal = normal, m_This = self.col };
			return new Collision { m_Collider = other.col, m_Contacts = new[] { contact } };
		}

		// To the collider's object and, when it differs, to the object of its Rigidbody.
		static void Send(Box self, string message, object arg)
		{
			GameObject go = self.col.gameObject;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (self.rb && self.rb.gameObject != go) self.rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
