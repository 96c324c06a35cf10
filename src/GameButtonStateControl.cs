/*
 * Drives one lockable item button: it shows the formatted price, and Work either unlocks a locked
 * item or buys an unlocked one with gold. A gold purchase records the item right away, and the
 * release effect plays when GoldReleaseLockSignal fires after the coin animation. An RV release
 * records the item; in the Test_B plan it also counts releases in GameGlobalData, and from the
 * second one on it gives temporary unlocks to the sibling buttons. OnReleased lets the owner react
 * after each release effect.
 */
using ZenmeNia;
using strange.extensions.signal.impl;
using TabTale;
using System;
using UnityEngine;
using UnityEngine.UI;
using Game;

public class GameButtonStateControl : TallenorLockableStateControl
{
    /// <summary>
    /// Holds the debug popup while it is open; ShowSkipRVPopup then returns true without opening
    /// another.
    /// </summary>
    private GameDebugSkipRVPopup m_WatchRVConfirmPopup = null;

    [SerializeField]
    Transform m_GoldTrans;

    [Inject]
    public GoldReleaseLockSignal releaseGoldLockSignal { get; set; }

    [Inject]
    public GoldBuyItemSignal goldBuySignal { get; set; }

    [Inject]
    public GameGLDControl gldControl { get; set; }

    [Inject]
    public GameGlobalData gameGlobalData { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }


    /// <summary>
    /// Starts as an empty action, so PlayReleasedEffect can call it without a null check.
    /// </summary>
    public Action OnReleased = () => { };

    public Transform GetGoldTrans()
    {
        return m_GoldTrans;
    }

    public int GetPrice()
    {
        return m_StateData.price;
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        // Also detaches here in case the view goes away before the gold animation signal arrives.
        releaseGoldLockSignal.RemoveListener(AfterGoldMoveAnim);
    }

    public override void InitState(TallenorLockableItemData stateData, ITallenorLockStateModel dataModel)
    {
        base.InitState(stateData, dataModel);

        if (m_StateData.price > 0)
        {
            var text = PriceLabel.GetComponentInChildren<Text>(true);
            if (text != null)
            {
                // N0 adds group separators and drops decimals: 1500 shows as 1,500 under an
                // English culture. A zero or negative price leaves the label text unchanged.
                text.text = string.Format("{0:N0}", m_StateData.price);
            }
        }

        onTempUnlocked = () => { OnItemRvReleased(); };
    }

    public void Work()
    {
        WorkProcess();
    }

    //Test code
    private bool ShowSkipRVPopup()
    {
        if (m_WatchRVConfirmPopup != null)
        {
            return true;
        }

        // The popup opens only in debug mode, for a locked item showing its free label; yes
        // releases the item as by RV, and no runs the normal unlock path.
        if (!gameGlobalData.IsDebugMode)
        {
            return false;
        }

        if (!IsLocked || GetFreeLabel == null || !GetFreeLabel.activeSelf)
        {
            return false;
        }

        var modalToken = modalityManager.Add(
            new AppModalHandle(gameGlobalData.RVConfigPopupAssetPath, IModalMaskType.NonMasked), true, false);

        if (modalToken == null)
        {
            return false;
        }

        m_WatchRVConfirmPopup = modalToken.Parent.GetComponentInChildren<GameDebugSkipRVPopup>(true);
        if (m_WatchRVConfirmPopup == null)
        {
            return false;
        }

        m_WatchRVConfirmPopup.onButtonClicked += (bool skip) => 
        {
            if (skip)
            {
                OnRvReleased();
            }
            else
            {
                WorkProcess();                
            }

            // The reference is cleared after either choice, so the next call can open the popup
            // again.
            m_WatchRVConfirmPopup = null;
        };

        return true;
    }

    private void WorkProcess()
    {
        // Locked items go to TryUnlock, unlocked unpurchased items are bought with gold, and
        // purchased items do nothing.
        if (IsLocked)
        {
            TryUnlock();
        }
        else if (!IsPurchased)
        {
            //check gold
            if (!gldControl.RoleProfileUnit.IsMainRoleCurrencySufficient(m_StateData.price))
            {
                // Too little gold opens the gold purchase popup and leaves the item unbought.
                TallenorMainController.ShowPopup("GoldBuyPopup", IModalMaskType.NonMasked, TallenorAudioID.None);
                return;
            }

            // The listener is added before the dispatch, in case the release signal fires during
            // it; AfterGoldMoveAnim removes it again.
            releaseGoldLockSignal.AddListener(AfterGoldMoveAnim);
            goldBuySignal.Dispatch(this);
            Purchase();
        }
    }
    public override bool Purchase()
    {
        // Only the Price label state records a purchase; the return value says whether it did.
        if (m_LabelState == LabelState.Price)
        {
            m_StateModel.PurchaseItem(m_StateData.itemId);
            return true;
        }
        return false;
    }

    private void OnItemRvReleased()
    {
        // When one of dress was RV in Tallenor02-D_Test_B , all the RV time for Other dress need release once.
        Purchase();
        PlayReleasedEffect();

        // ShowRVCount is held at 2 or below. The first release raises it to 1, and the second
        // raises it to 2 and releases the siblings. Each later release goes to 3, drops back to 2
        // and releases the siblings again.
        if (globalRecordModel.CurGPType == GPType.Test_B)
        {
            gameGlobalData.ShowRVCount++;
            if (gameGlobalData.ShowRVCount > 2)
            {
                gameGlobalData.ShowRVCount = 2;
            }

            if (gameGlobalData.ShowRVCount == 2)
            {
                Transform allButtonHolder = transform.parent;
                // Searching from the grandparent reaches every button under the same holder, this
                // one included.
                GameButtonStateControl[] controls = allButtonHolder.parent.GetComponentsInChildren<GameButtonStateControl>();
                for (int i = 0; i < controls.Length; i++)
                {
                    controls[i].TempUnlockWithOtherRV();
                }
            }
        }
    }

    public void TempUnlockWithOtherRV()
    {
        // Purchased items and controls without a state model are skipped.
        if (IsPurchased)
        {
            return;
        }

        if (m_StateModel == null)
        {
            return;
        }

        m_StateModel.TempUnlockItem(m_StateData.itemId);

        // Refreshing first lets Purchase see the state after the temporary unlock.
        UpdateState();

        Purchase();
        //Spwan Get Free particle.
        TallenorLoad.Instantiate("particle_getfree", transform, TallenorLoad.TransStayOption.Local);
        // Unlike PlayReleasedEffect, this path does not call OnReleased.
        TallenorAudio.PlaySound(TallenorAudioID.Button_Click_07, false);
    }


    public void AfterGoldMoveAnim()
    {
        // Removing itself first makes the effect run once per gold purchase.
        releaseGoldLockSignal.RemoveListener(AfterGoldMoveAnim);
        PlayReleasedEffect();
    }

    private void PlayReleasedEffect()
    {
        UpdateState();
        TallenorLoad.Instantiate("particle_getfree", transform, TallenorLoad.TransStayOption.Local);
        TallenorAudio.PlaySound(TallenorAudioID.Button_Click_07, false);

        OnReleased();
    }

    /// <summary>
    /// Play particle effect  on gold icon.
    /// </summary>
    public void PlayGoldRelease()
    {
        // Scales the lock label up to 1.2 in 0.15 seconds and back to 1 in another 0.15, 0.3
        // seconds in all.
        LeanTween.scale(LockLabel, Vector3.one * 1.2f, 0.15f).setEase(LeanTweenType.easeInCubic).onComplete = () =>
        {
            LeanTween.scale(LockLabel, Vector3.one, 0.15f);
        };
    }
}
