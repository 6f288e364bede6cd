// Stand-in for UnityEngine.UI (uGUI): Graphic, MaskableGraphic, Image, RawImage and Text; they hold their values, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        /// <summary>
        /// With nothing assigned, the material is null in this stub, unlike uGUI, which falls back
        /// to the default material; materialForRendering applies no material modifiers here.
        /// </summary>
        public virtual Material material { get => m_Material; set => m_Material = value; }
        public virtual Material materialForRendering => material;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite, m_OverrideSprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] FontStyle m_FontStyle;
        [SerializeField] int m_FontSize = 14;
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
    }
}
