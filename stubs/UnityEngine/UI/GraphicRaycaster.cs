// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity 5 API): lets a canvas take presses while enabled; the host's
// taps reach the scripts by SendMessage, so it only keeps its switch.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class GraphicRaycaster : UIBehaviour
	{
	}
}
