/*
 * Declares the personal stylist scene's signals, each a strange Signal that carries a dress item,
 * a show-or-hide flag or nothing.
 */
using strange.extensions.signal.impl;

namespace Game
{
    public class GamePersonalStylistRequestAddDressSignal : Signal<GamePersonalStylistUIDressItem> { }
    public class GamePersonalStylistUIShowDressPanelSignal : Signal<bool> { }
    public class GamePersonalStylistUISwitchPropPanelSignal : Signal { }
    /// <summary>
    /// The evaluation view shows its like and dislike buttons on true and hides them on false.
    /// </summary>
    public class GamePersonalStylistUIShowEvaluationSignal : Signal<bool> { }
    /// <summary>
    /// true: the outfit tried on is liked; false: disliked.
    /// </summary>
    public class GamePersonalStylistUIEvaluationLikeSignal : Signal<bool> { }
    public class GamePersonalStylistUIShowDressLeverSignal : Signal<bool> { }
}
