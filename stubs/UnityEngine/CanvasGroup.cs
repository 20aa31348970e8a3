// Stand-in for UnityEngine.CanvasGroup (Unity 5 API): fade and input switches of a UI branch, kept (nothing is drawn).
namespace UnityEngine
{
	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool blocksRaycasts = true, interactable = true;
	}
}
