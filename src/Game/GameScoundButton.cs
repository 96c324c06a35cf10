/*
 * Toggles the global audio flag on click and swaps the icon between the on and off sprites;
 * turning sound back on restarts the cover map background music.
 */
using ZenmeNia;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class GameScoundButton : TallenorUINormalButton
    {
        [SerializeField]
        private Image m_IconImage;

        [SerializeField]
        private Sprite OnSprite;
        [SerializeField]
        private Sprite OffSprite;

        protected override void Start()
        {
            base.Start();
            if (m_IconImage == null)
            {
                // Uses the Image on the same object when none is assigned in the inspector.
                m_IconImage = GetComponent<Image>();
            }
            UpdateSprite();
        }

        protected override void OnClick()
        {
            TallenorAudio.IsOn = !TallenorAudio.IsOn;
            if (TallenorAudio.IsOn)
            {
                TallenorAudio.PlayBgMusic(TallenorAudioID.outfit_of_the_day_cover_map_music);
            }
            UpdateSprite();
        }

        private void UpdateSprite()
        {
            m_IconImage.sprite = TallenorAudio.IsOn ? OnSprite : OffSprite;
            // Resizes the image to the new sprite's native size, so the on and off icons keep
            // their own dimensions.
            m_IconImage.SetNativeSize();
        }
    }
}
