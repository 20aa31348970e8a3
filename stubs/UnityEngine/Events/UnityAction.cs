// Stand-in for UnityEngine.Events.UnityAction (Unity 5 API): a listener of a UnityEvent.
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}
