using System;
using Game;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// The main store: it flies out of the button that opened it; a button keyed with a product's
    /// TallenorStoreID name buys that product through the store, and a purchase closes the store.
    /// </summary>
    public class TallenorMainStorePopup : TallenorGenericPopupBase
    {
        public const string PrefabPath = "MainStorePopup";

        [Inject]
        public TallenorStoreControl storeControl { get; set; }

        private Vector3? m_FromPos;

        public void SetFromPos(Vector3 worldPos)
        {
            m_FromPos = worldPos;
        }

        protected override void ShowPopup()
        {
            if (m_FromPos.HasValue)
            {
                var place = m_ScaleParent.transform.position;
                m_ScaleParent.transform.position = m_FromPos.Value;
                LeanTween.move(m_ScaleParent, place, mNormalAniTime).setIgnoreTimeScale(true);
            }
            base.ShowPopup();
        }

        protected override void OnButtonClickWithButtonName(string buttonName)
        {
            TallenorStoreID storeID;
            if (Enum.TryParse(buttonName, out storeID) && storeID != TallenorStoreID.None)
            {
                storeControl.Purchase(storeID, purchased =>
                {
                    if (purchased)
                    {
                        CloseBtnClick();
                    }
                });
                return;
            }
            base.OnButtonClickWithButtonName(buttonName);
        }
    }
}
