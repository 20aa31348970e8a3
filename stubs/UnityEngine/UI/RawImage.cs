// Stand-in for UnityEngine.UI.RawImage (Unity 5 API): shows a texture (nothing is drawn); the texture is kept.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
	}
}
