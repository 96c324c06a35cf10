using System;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The bonus popup of a picked stage. Ready, which the scene hears and starts the catwalk on,
    /// closes it; a button keyed with a styling scene's TallenorSceneID name (Hairsalon, Makeup)
    /// goes there to get ready, and that scene leads back to the contest, which opens it again.
    /// </summary>
    public class ContestBonusPanel : TallenorGenericPopupBase
    {
        protected override void OnButtonClickWithButtonName(string buttonName)
        {
            TallenorSceneID sceneID;
            if (buttonName == "btnBounsReady")
            {
                CloseBtnClick();
            }
            else if (Enum.TryParse(buttonName, out sceneID))
            {
                ContestData.InReady = true;
                ClosePopup();
                TallenorMainController.EnterScene(sceneID);
            }
            else
            {
                base.OnButtonClickWithButtonName(buttonName);
            }
        }
    }
}
