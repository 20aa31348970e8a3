// Stand-in for UnityEngine.UI.Image (Unity 5 API): shows a sprite (nothing is drawn); fill amount and size are kept.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

		// Sizes the element to its sprite's pixel size (100 pixels per unit, as Unity's default canvas).
		public void SetNativeSize()
		{
			if (m_Sprite) rectTransform.sizeDelta = m_Sprite.rect.size;
		}
	}
}
