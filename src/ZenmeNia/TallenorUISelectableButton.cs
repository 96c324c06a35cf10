using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A button that shows whether it is selected: its selected mark is shown while it is.
    /// </summary>
    public class TallenorUISelectableButton : TallenorUINormalButton
    {
        [SerializeField]
        private GameObject m_SelectedMark;

        private bool m_IsSelected;

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                m_IsSelected = value;
                if (m_SelectedMark != null)
                {
                    m_SelectedMark.SetActive(value);
                }
            }
        }
    }
}
