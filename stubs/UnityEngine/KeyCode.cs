// Stand-in for UnityEngine.KeyCode (Unity 5 API): key codes with Unity's values (the ones the game reads).
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}
}
