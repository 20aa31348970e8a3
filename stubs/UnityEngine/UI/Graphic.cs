// Stand-in for UnityEngine.UI.Graphic (Unity 5 API): a UI element with a colour; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public Color color { get { return m_Color; } set { m_Color = value; } }

		// A UI element lives on a RectTransform.
		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		// Marks the element for redrawing; as nothing is drawn here, there is nothing to redo.
		public virtual void SetAllDirty() { }
	}
}
