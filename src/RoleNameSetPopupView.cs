/*
 * Popup for editing the player's nickname. Start fills the input with the current name, and Save
 * with non-empty text stores the name and sends RoleNameSetSignal only if it differs from the
 * starting name. Update raises the panel while the input has focus.
 */
using UnityEngine;
using ZenmeNia;
using Game;
using TabTale;
using UnityEngine.UI;

public class RoleNameSetPopupView : TallenorGenericPopupBase {
	[SerializeField]
	InputField m_TextName;
	private bool isFocused = false;
	private string m_CharacterName;
	private string m_OriginName;

	[Inject]
	public RoleNameSetSignal m_NameSingal {get; set;}
	[Inject]
	public GameGLDControl m_GLDControl {get;set;}

	public static void Create()
	{
		TallenorMainController.Instance.popManager.Add(new AppModalHandle("RoleNameSetPopupView", TabTale.IModalMaskType.NonMasked), true, true);
	}

	protected override void Start()
	{
		base.Start();
		m_CharacterName = m_GLDControl.RoleProfileUnit.MainRoleProfile.NickName; 
		m_TextName.text = m_CharacterName;
		m_OriginName = m_CharacterName;
		
	}

	protected override void OnUIButtonClick(TallenorUINormalButton button)
	{
		base.OnUIButtonClick(button);
		// With empty text a Save press does nothing, and the popup stays open.
		if(button.ButtonID == TallenorUIButtonID.Popup_Save && !string.IsNullOrEmpty(m_TextName.text))
		{
			button.handleClick = false;
			m_CharacterName = m_TextName.text;
			if(m_CharacterName != m_OriginName)
			{
				m_GLDControl.RoleProfileUnit.UpdateMainRoleNickName(m_CharacterName);
				m_NameSingal.Dispatch(m_CharacterName);
			}
			CloseBtnClick();
		}
		else if(button.ButtonKey == "popup_close_rankname")
		{
			CloseBtnClick();
		}
	} 

	/// <summary>
	/// isFocused tracks the previous state, so each tween starts once per focus change: Y 280 on
	/// focus, 130 on losing focus.
	/// </summary>
	void Update()
	{
		if(!isFocused)
		{
			if(m_TextName.isFocused)
			{
				LeanTween.moveLocalY(m_ScaleParent.gameObject , 280f , 0.2f);
				isFocused = true;
			}
		}
		else
		{
			if(!m_TextName.isFocused)
			{
				LeanTween.moveLocalY(m_ScaleParent.gameObject , 130f , 0.2f);
				isFocused = false;
			}
		}
	}
} 
