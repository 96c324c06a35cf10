using UnityEngine;
using ZenmeNia;

/// <summary>
/// The age gate popup: a click on one of its age pickers stores that age and closes it.
/// </summary>
public class GameAgeGatePopup : TallenorGenericPopupBase
{
    protected override void Init()
    {
        base.Init();
        foreach (var picker in GetComponentsInChildren<GameAgeGateDragView>(true))
        {
            picker.onClickSignal.AddListener(OnAgeClick);
        }
    }

    private void OnAgeClick(GameObject picker)
    {
        TallenorGcGpgsService.Instance.SetAgeGateAge(picker.GetComponent<GameAgeGateDragView>().targetAge);
        ClosePopup();
    }
}
