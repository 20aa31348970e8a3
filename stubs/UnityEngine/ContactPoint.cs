// Stand-in for UnityEngine.ContactPoint (Unity 5 API): one point of a collision.
namespace UnityEngine
{
	public struct ContactPoint
	{
		internal Vector3 m_Point, m_Normal;
		internal Collider m_This;

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public Collider thisCollider { get { return m_This; } }
	}
}
