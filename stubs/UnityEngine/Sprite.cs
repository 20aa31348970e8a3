// Stand-in for UnityEngine.Sprite (Unity 5 API): a blank placeholder image; its rect gives Image.SetNativeSize its size.
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Sprite() { }

		public Rect rect { get; private set; }

	}
}
