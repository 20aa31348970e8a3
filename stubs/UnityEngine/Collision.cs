// Stand-in for UnityEngine.Collision (Unity 5 API): what OnCollisionEnter receives about the other side.
namespace UnityEngine
{
	public class Collision
	{
		internal Collider m_Collider;
		internal ContactPoint[] m_Contacts;

		public Collider collider { get { return m_Collider; } }
		public ContactPoint[] contacts { get { return m_Contacts; } }
		public Rigidbody rigidbody { get { return m_Collider ? m_Collider.attachedRigidbody : null; } }
		// The object hit: its Rigidbody's if it has one, else the collider's.
		public Transform transform { get { Rigidbody rb = rigidbody; return rb ? rb.transform : m_Collider.transform; } }
	}
}
