// Stand-in for UnityEngine.UI.Button (Unity 5 API): a press (Press, as a click would) runs the onClick listeners
// when the button is active and interactable.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : Selectable
	{
		[System.Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public void Press()
		{
			if (IsActive() && IsInteractable()) m_OnClick.Invoke();
		}
	}
}
