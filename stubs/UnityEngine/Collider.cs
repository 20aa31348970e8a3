// Stand-in for UnityEngine.Collider (Unity 5 API): a physics shape; see BoxCollider and EngineSystems.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;

		// The Rigidbody on this object or the nearest parent that has one.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb) return rb;
				}
				return null;
			}
		}
	}
}
