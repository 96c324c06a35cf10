/*
 * Lets the player choose one of the stored catwalk photos. Start fills each content image from
 * playerPhotoDict keys 1 and up, and it needs a key for every image. It then preselects the second
 * photo. Choosing a photo highlights only its button and copies that photo into key 0 of the
 * dictionary.
 */
using System.Collections.Generic;

namespace Game
{
    public class ContestCatwalkSelectPhotoView : ZenmeNia.TallenorGenericPopupBase
    {
        [Inject]
        public ContestData contestData { get; set; }
        
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image[] contentImages;
        [UnityEngine.SerializeField]
        private ZenmeNia.TallenorUISelectableButton[] selectBtns;

        private static Dictionary<string, int> bgs;

        protected override void Start()
        {
            base.Start();

            for (int i = 0; i < contentImages.Length; i++)
            {
                contentImages[i].sprite = CCTool.TextureToSprite(contestData.playerPhotoDict[i+1]);
            }
            
            OnButtonClickWithButtonName("btnSelectPhoto2");
        }

        /// <summary>
        /// Maps the three photo button names to indexes 0 to 2. Any other name goes to the base
        /// handler and leaves i at -1, so nothing changes. The chosen index i reads photo i+1, and
        /// button j is highlighted only when j equals i.
        /// </summary>
        protected override void OnButtonClickWithButtonName(string buttonName)
        {
            int i = -1;
            switch (buttonName)
            {
                case "btnSelectPhoto1":
                    i = 0;
                    break;
                case "btnSelectPhoto2":
                    i = 1;
                    break;
                case "btnSelectPhoto3":
                    i = 2;
                    break;
                default:
                    base.OnButtonClickWithButtonName(buttonName);
                    break;
            }
            
            if (i != -1)
            {
                for(int j = 0; j < selectBtns.Length; j++){
                    selectBtns[j].IsSelected = i == j;
                }
                contestData.playerPhotoDict[0] = contestData.playerPhotoDict[i+1];
            }
        }
    }

}
