// Stand-in for the UnityEngine.UI engine API (host not rebuilt): UI components holding their values with no
// drawing — Graphic/Image/Text, Selectable/Button (onClick)/Toggle/Slider, CanvasScaler, layout, Mask.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] Color m_NormalColor, m_DisabledColor;
        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
        public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }
        internal static ColorBlock Default { get { return new ColorBlock { m_NormalColor = Color.white, m_DisabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) }; } }
    }

    public abstract class Graphic : UIBehaviour, IRectComponent
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        static Material s_defaultMaterial;
        /// <summary>The material set, else the shared default UI material.</summary>
        public virtual Material material { get { return m_Material != null ? m_Material : s_defaultMaterial ?? (s_defaultMaterial = new Material { name = "Default UI Material" }); } set { m_Material = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        /// <summary>Sizes the rect to the sprite's.</summary>
        public override void SetNativeSize()
        {
            // Uses the sprite's raw pixel size; Unity divides it by the sprite's pixels per unit
            // relative to the canvas.
            if (m_Sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = string.Empty;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }

    public class Selectable : UIBehaviour, IRectComponent
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] ColorBlock m_Colors = ColorBlock.Default;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn;
        /// <summary>
        /// Setting isOn here raises no event, whereas Unity's Toggle fires onValueChanged.
        /// </summary>
        public bool isOn { get { return m_IsOn; } set { m_IsOn = value; } }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;
        /// <summary>
        /// Stored as given, with no clamping to a range and no onValueChanged, unlike Unity's
        /// Slider.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = value; } }
    }

    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// Unity's CanvasScaler defaults this to 800 by 600, not 1024 by 768.
        /// </summary>
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(1024, 768);
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_PreferredWidth = -1;
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
    }

    public abstract class LayoutGroup : UIBehaviour, IRectComponent { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;
        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class Mask : UIBehaviour, IRectComponent { }

    /// <summary>Marks a canvas as taking input while enabled.</summary>
    public class GraphicRaycaster : UIBehaviour { }
}
