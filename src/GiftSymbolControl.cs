/*
 * Finds the child named gift_symbol and hides it when the view registers, before base registration
 * runs.
 */
using TabTale;
using UnityEngine;

public class GiftSymbolControl : GameView
{
    GameObject giftSymbol;

    protected override void OnRegister()
    {
        InitUI();
        base.OnRegister();
    }

    void InitUI()
    {
        giftSymbol = transform.FindChild("gift_symbol").gameObject;
        giftSymbol.SetActive(false);
    }
}
