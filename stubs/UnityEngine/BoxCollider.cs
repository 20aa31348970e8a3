// Stand-in for UnityEngine.BoxCollider (Unity 5 API): a box (center, size in local units). EngineSystems tests boxes
// for overlap as world axis-aligned boxes (rotation is not taken into account).
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;

		// World-space axis-aligned box: min and max corners.
		internal void WorldBox(out Vector3 min, out Vector3 max)
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			Vector3 c = t.TransformPoint(center);
			Vector3 half = Vector3.Scale(size, s) * 0.5f;
			half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
			min = c - half;
			max = c + half;
		}
	}
}
