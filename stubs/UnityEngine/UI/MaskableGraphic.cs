// Stand-in for UnityEngine.UI.MaskableGraphic (Unity 5 API): a Graphic that a mask may clip; nothing is drawn.
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
