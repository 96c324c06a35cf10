using Game;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the ranking popup: a role's rank, nickname and fans. The main role's row shows the
/// new nickname as soon as it is set.
/// </summary>
public class RankItemControl : GameView
{
    [SerializeField]
    Text m_RankText;
    [SerializeField]
    Text m_NameText;
    [SerializeField]
    Text m_FansText;

    [Inject]
    public RoleNameSetSignal nameSetSignal { get; set; }

    public bool isMainData { get; private set; }

    protected override void AddListeners()
    {
        base.AddListeners();
        nameSetSignal.AddListener(OnNameSet);
    }

    protected override void RemoveListeners()
    {
        nameSetSignal.RemoveListener(OnNameSet);
        base.RemoveListeners();
    }

    public void SetData(GameGLDRoleProfile profile, int rank)
    {
        isMainData = profile.Id == GameGLDRoleProfileUnit.MainRoleKey;
        m_NameText.text = profile.NickName;
        m_FansText.text = string.Format("{0:N0}", profile.Fans);
        UpdateIndex(rank);
    }

    public void UpdateIndex(int rank)
    {
        m_RankText.text = rank.ToString();
    }

    /// <summary>
    /// Opens the popup where the player names the main role.
    /// </summary>
    public void SetNameEdit()
    {
        RoleNameSetPopupView.Create();
    }

    private void OnNameSet(string nickName)
    {
        if (isMainData)
        {
            m_NameText.text = nickName;
        }
    }
}
