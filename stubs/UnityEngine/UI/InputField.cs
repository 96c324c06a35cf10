// Stand-in for UnityEngine.UI's InputField (Unity does not run here): the text and whether the field
// has the focus; selecting the field (OnSelect) focuses it and deselecting it (OnDeselect) blurs it.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private string m_Text = "";
        [NonSerialized] private bool m_Focused;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public bool isFocused { get { return m_Focused; } }

        public void OnSelect(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable()) m_Focused = true;
        }

        public void OnDeselect(BaseEventData eventData) { m_Focused = false; }

        protected override void OnDisable()
        {
            m_Focused = false;
            base.OnDisable();
        }
    }
}
