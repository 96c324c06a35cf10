using Game;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

/// <summary>
/// The styling panel of the salon's last step. Its two tabs fill the grid: hair-dress buttons put a
/// style on, hair-colour buttons pick the dye that dragging over the hair paints on.
/// </summary>
public class HairSalonUIControl : TabTale.GameView
{
    [Inject]
    public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }

    [SerializeField]
    private HairSalonRoleControl m_RoleControl;
    [SerializeField]
    private HairPaintColorControl m_PaintControl;
    [SerializeField]
    private HairPaintGuide m_PaintGuide;
    [SerializeField]
    private GridLayoutGroup m_Grid;
    [SerializeField]
    private TallenorUINormalButton m_DressTab;
    [SerializeField]
    private TallenorUINormalButton m_ColorTab;

    private HairsalonCategory m_Category;
    /// <summary>The worn style; the salon puts on style 1 for washing.</summary>
    private int m_StyleIndex = 1;
    private int m_PaintStyleIndex;
    private int m_ColorIndex;

    protected override void AddListeners()
    {
        base.AddListeners();
        uiButtonClickSignal.AddListener(OnButtonClick);
    }

    protected override void RemoveListeners()
    {
        uiButtonClickSignal.RemoveListener(OnButtonClick);
        base.RemoveListeners();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        ShowCategory(HairsalonCategory.HairDress);
    }

    private void ShowCategory(HairsalonCategory category)
    {
        m_Category = category;
        TallenorSprite.SetSprite(m_DressTab.MainImage, HairsalonCategory.HairDress.GetSpritePath(category == HairsalonCategory.HairDress));
        TallenorSprite.SetSprite(m_ColorTab.MainImage, HairsalonCategory.HairColor.GetSpritePath(category == HairsalonCategory.HairColor));
        foreach (Transform child in m_Grid.transform)
        {
            Destroy(child.gameObject);
        }
        m_Grid.SetInfo(category.GetGridInfo());
        var order = category.GetSortArray();
        for (int i = 0; i < category.GetItemCount(); i++)
        {
            // A button is named after its style or colour index.
            TallenorLoad.Instantiate(category.GetPrefabsName(), m_Grid.transform).name = (order != null ? order[i] : i + 1).ToString();
        }
        if (category == HairsalonCategory.HairColor)
        {
            m_PaintGuide.PlayGuide();
        }
    }

    private void OnButtonClick(TallenorUINormalButton button)
    {
        if (button == m_DressTab || button == m_ColorTab)
        {
            ShowCategory(button == m_ColorTab ? HairsalonCategory.HairColor : HairsalonCategory.HairDress);
        }
        else if (button.transform.parent == m_Grid.transform)
        {
            int index = int.Parse(button.name);
            if (m_Category == HairsalonCategory.HairDress)
            {
                m_StyleIndex = index;
                m_RoleControl.SetHair(index);
            }
            else
            {
                m_ColorIndex = index;
            }
            if (m_ColorIndex > 0)
            {
                SetPaint();
            }
            TallenorRoot.GetInstance<ProcessBarAddSignal>().Dispatch(1);
        }
    }

    /// <summary>
    /// The dye paints on the worn style's texture; the paint kit is made again only for a new style.
    /// </summary>
    private void SetPaint()
    {
        if (m_PaintStyleIndex != m_StyleIndex)
        {
            m_PaintStyleIndex = m_StyleIndex;
            m_PaintControl.Init(m_RoleControl.HairRenderer, m_StyleIndex);
        }
        m_PaintControl.SetPaintData(HairColorData.Instance.GetPaintData(m_ColorIndex));
    }

    private void Update()
    {
        if (m_Category != HairsalonCategory.HairColor || m_ColorIndex == 0)
        {
            return;
        }
        if (!Input.GetMouseButton(0))
        {
            m_PaintControl.PaintEnd();
        }
        else if (m_PaintControl.Paint(Input.mousePosition) && !m_RoleControl.hair_updated)
        {
            // A dye alone keeps the worn style: SetHair makes it the hair that is saved.
            m_RoleControl.SetHair(m_StyleIndex);
        }
    }
}
