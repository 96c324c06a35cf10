/*
 * Runs the hair salon scene. Awake creates a render texture that carries a mirror camera's view
 * onto a UI RawImage, and initCharacter sets up the role through HairSalonRoleControl. PlayEnd
 * detaches and destroys the texture, resets the hair, and records a styling change if one was
 * made. During contest preparation (ContestData.InReady), both the back and complete buttons
 * return to the contest scene.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;

public class GameHairSalonScenceManager : GameGenericSceneBase
{
    public Camera m_MirCam;
    public RawImage m_MirImage;
    private float process;
    private RenderTexture mirRT;

    private HairSalonRoleControl m_RoleControl;
    [UnityEngine.SerializeField]
    private Image m_BackButton;
    [UnityEngine.SerializeField]
    private TallenorUITweenScaleButton m_CompleteButton;
   

    protected override void AddListeners()
    {
        base.AddListeners();
        
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
    }

    protected override void Awake()
    {
        base.Awake();
        InitRenderTex();
        
        // During contest preparation the back button is given the common back sprite.
        if (ContestData.InReady)
        {
            ZenmeNia.TallenorSprite.SetSprite(m_BackButton, "common_btn_back", true);
        }
    }
    private void InitRenderTex()
    {
        // A 768×768 colour texture with a 24-bit depth buffer. The camera writes into it and the
        // RawImage reads the same texture, so both must let go of it before it is released.
        mirRT = new RenderTexture(768, 768, 24, RenderTextureFormat.ARGB32);
        mirRT.Create();
        m_MirCam.targetTexture = mirRT;
        m_MirImage.texture = mirRT;
    }

    protected override void initCharacter()
    {
        base.initCharacter();
        // HairSalonRoleControl must sit on the same GameObject, because GetComponent returns null
        // otherwise.
        m_RoleControl = GetComponent<HairSalonRoleControl>();
        m_RoleControl.InitCharacter();
    }

    protected override void Start()
    {
        base.Start();
        SendFlurry_EnterStylingScene(GameGLDStylingStateType.HairStyle);
    }

    protected override void AddSceneLock()
    {
        base.AddSceneLock();
    }

    protected override void OnUnLock()
    {
        base.OnUnLock();
    }

    protected override void PlayEnd()
    {
        base.PlayEnd();
        m_MainController.popManager.CloseAllModals();
        // The targets are cleared before Release and Destroy so that neither the camera nor the
        // image goes on using a freed texture.
        m_MirCam.targetTexture = null;
        m_MirImage.texture = null;
        mirRT.Release();
        Object.Destroy(mirRT);
        m_RoleControl.ResetHair();
        // Only a hair change flagged by the role control is written back to the styling state.
        if (m_RoleControl.hair_updated)
        {
            gldControl.StateUnit.UpdateStylingState(GameGLDStylingStateType.HairStyle,string.Empty,true);
        }
    }

    protected override void OnButtonClickWithButtonId(ZenmeNia.TallenorUINormalButton button, TallenorUIButtonID buttonID)
    {
        // During contest preparation the complete button takes the back-button route instead of
        // the base handling.
        if (ContestData.InReady && buttonID == TallenorUIButtonID.Common_Complete)
        {
            OnBackButtonClick();
            return;
        }
        base.OnButtonClickWithButtonId(button, buttonID);
    }

    protected override void OnBackButtonClick()
    {
        if (ContestData.InReady)
        {
            GameGlobalData.m_SpecialSceneEntryFrom = SceneEntryFrom.From_Other;
            ZenmeNia.TallenorMainController.EnterScene(TallenorSceneID.Contest);
            return;
        }

        // Outside contests the scene returns to BackSceneID, tagged as left through the done
        // click.
        GameGlobalData.m_SpecialSceneEntryFrom = SceneEntryFrom.From_Done_Click;
        ZenmeNia.TallenorMainController.EnterScene(BackSceneID);
    }

    private void PlayCompleteButtonAction()
    {
        m_CompleteButton.PlayTweenScale();
    }
}
