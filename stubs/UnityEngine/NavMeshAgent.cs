// Stand-in for UnityEngine.NavMeshAgent (Unity 5.4 API), plain: no navigation mesh; while enabled the
// agent moves straight toward its destination at `speed` units per second (EngineSystems, each frame), facing its way.
namespace UnityEngine
{
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		Vector3 target, moved;
		bool hasTarget;

		public Vector3 velocity { get { return moved; } }

		public Vector3 destination
		{
			get { return hasTarget ? target : transform.position; }
			set { target = value; hasTarget = true; }
		}

		public float remainingDistance { get { return hasTarget ? Vector3.Distance(transform.position, target) : 0f; } }

		internal void Step(float dt)
		{
			moved = Vector3.zero;
			if (!hasTarget || dt <= 0f) return;
			Transform t = transform;
			Vector3 to = target - t.position;
			float dist = to.magnitude;
			if (dist <= 1E-4f) return;
			Vector3 dir = to / dist;
			float step = Mathf.Min(speed * dt, dist);
			t.position += dir * step;
			moved = dir * (step / dt);
			if (dir.x != 0f || dir.z != 0f) t.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.z));
		}
	}
}
