// Stand-in for UnityEngine.Rigidbody (Unity 5 API), plain physics: each frame EngineSystems moves a non-kinematic body
// by its velocity and turns it by its angular velocity (radians per second); forces change the velocity by
// force / mass * deltaTime; drag slows it as Unity's does. Gravity is not applied (no ground would stop a fall).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1f, drag;
		public bool isKinematic;

		public void AddForce(Vector3 force) { if (!isKinematic) velocity += force / mass * Time.deltaTime; }
		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }

		internal void Step(float dt)
		{
			if (isKinematic) return;
			if (drag > 0f) velocity *= Mathf.Clamp01(1f - drag * dt);
			Transform t = transform;
			if (velocity != Vector3.zero) t.position += velocity * dt;
			float speed = angularVelocity.magnitude;
			if (speed > 0f) t.rotation = Quaternion.AngleAxis(speed * Mathf.Rad2Deg * dt, angularVelocity / speed) * t.rotation;
		}
	}
}
