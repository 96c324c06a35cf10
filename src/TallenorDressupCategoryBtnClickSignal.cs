/*
 * Declares the three signals the dressup scene uses, carrying the clicked button or the loaded
 * category data.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using Game;

public class TallenorDressupCategoryBtnClickSignal : Signal<TallenorDressupCategoryButton>
{
}

public class TallenorDressupItemBtnClickSignal : Signal<TallenorDressupItemButton>
{
}

public class GameDressupCategoryBtnLoadFinishSignal : Signal<TallenorDressupCategoryData>
{
}
