// Stand-in for TMPro (TextMeshPro): TMP_Text/TextMeshProUGUI, TMP_InputField and TMP_Dropdown hold their values and fire their listeners; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Holds only three of TextMeshPro's alignment values, each with the number TextMeshPro gives
    /// it.
    /// </summary>
    public enum TextAlignmentOptions { Left = 513, Center = 514, Right = 516 }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] TextAlignmentOptions m_textAlignment = TextAlignmentOptions.Left;
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] protected string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public string text { get => m_Text; set { value ??= ""; if (m_Text == value) return; m_Text = value; m_OnValueChanged.Invoke(value); } }
        public override void OnSelect(BaseEventData eventData) => Focus();
        internal override string typedText { get => text; set => text = value; }
    }

    public class TMP_Dropdown : DropdownBase<TMP_Text>
    {
        public TMP_Text captionText { get => m_CaptionText != null ? m_CaptionText : m_CaptionText = Part<TextMeshProUGUI>("Label"); set => m_CaptionText = value; }
        protected override void SetCaption(string text) => captionText.text = text;
    }
}
