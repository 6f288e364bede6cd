// Stand-in for UnityEngine.UI (uGUI): Selectable, Button, Toggle, Slider, ScrollRect, Dropdown and InputField; values held, listeners fired as uGUI does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        /// <summary>
        /// Only the component's own flag counts here, unlike uGUI, which also turns a Selectable
        /// off under a parent CanvasGroup that is not interactable.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }

        // The input field that has the keyboard's focus; as in uGUI, its text is all selected when it gets the focus, so typing replaces it.
        internal static Selectable s_Focused;
        static bool s_SelectAll;
        internal void Focus() { s_Focused = this; s_SelectAll = true; }
        internal virtual string typedText { get => null; set { } }
        internal static bool TypeIntoFocused(string typed)
        {
            if (s_Focused == null || !s_Focused.isActiveAndEnabled) return false;
            s_Focused.typedText = s_SelectAll ? typed : s_Focused.typedText + typed;
            s_SelectAll = false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        /// <summary>
        /// Any pointer button clicks here, unlike uGUI, which fires onClick only for the left
        /// button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] Direction m_Direction;
        [SerializeField] RectTransform m_FillRect, m_HandleRect;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
        public virtual float value { get => m_Value; set => Set(value); }
        public Direction direction { get => m_Direction; set => m_Direction = value; }
        /// <summary>
        /// When nothing is assigned, the getter fetches an Image part named Fill through Part and
        /// keeps its rectTransform, unlike uGUI, which returns just what was assigned.
        /// </summary>
        public RectTransform fillRect { get => m_FillRect != null ? m_FillRect : m_FillRect = Part<Image>("Fill").rectTransform; set => m_FillRect = value; }
        public RectTransform handleRect { get => m_HandleRect; set => m_HandleRect = value; }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);
        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content, m_Viewport;
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
    }

    /// <summary>What Dropdown and TMP_Dropdown share: the options, the chosen value (firing onValueChanged) and its caption.</summary>
    public abstract class DropdownBase<TCaption> : Selectable where TCaption : Component
    {
        [Serializable] public class OptionData
        {
            [SerializeField] string m_Text; [SerializeField] Sprite m_Image;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [SerializeField] protected TCaption m_CaptionText;
        [SerializeField] Image m_CaptionImage;
        [SerializeField] protected List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] protected int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public int value { get => m_Value; set => Set(value); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int v, bool sendCallback = true)
        {
            if (v == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(v, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }
        public void RefreshShownValue()
        {
            // An out-of-range value shows an empty caption here, unlike uGUI, which clamps the
            // index and shows that option.
            var data = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value] : null;
            SetCaption(data?.text ?? "");
            if (m_CaptionImage != null) m_CaptionImage.sprite = data?.image;
        }
        protected abstract void SetCaption(string text);
    }

    public class Dropdown : DropdownBase<Text>
    {
        protected internal class DropdownItem : MonoBehaviour
        {
            public Text text; public Image image; public RectTransform rectTransform; public Toggle toggle;
        }
        /// <summary>
        /// When nothing is assigned, the getter looks up a Text part named Label and keeps it,
        /// unlike uGUI, which returns just what was assigned.
        /// </summary>
        public Text captionText { get => m_CaptionText != null ? m_CaptionText : m_CaptionText = Part<Text>("Label"); set => m_CaptionText = value; }
        protected override void SetCaption(string text) => captionText.text = text;
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
        protected virtual GameObject CreateDropdownList(GameObject template) => Instantiate(template);
        protected virtual void DestroyDropdownList(GameObject dropdownList) => Destroy(dropdownList);
        protected virtual DropdownItem CreateItem(DropdownItem itemTemplate) => Instantiate(itemTemplate);
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] protected string m_Text = "";
        [SerializeField] ContentType m_ContentType;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        /// <summary>
        /// contentType is kept but never applied to the text here, unlike uGUI, which validates the
        /// characters against it.
        /// </summary>
        public string text { get => m_Text; set { value ??= ""; if (m_Text == value) return; m_Text = value; m_OnValueChanged.Invoke(value); } }
        public void ActivateInputField() => Focus();
        public override void OnSelect(BaseEventData eventData) => Focus();
        internal override string typedText { get => text; set => text = value; }
    }
}
