// Stand-in for UnityEngine.AudioClip (Unity 5 API): a blank placeholder sound with a name and a length in seconds.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public AudioClip(string name, float length) { this.name = name; this.length = length; }

		public float length { get; private set; }
	}
}
