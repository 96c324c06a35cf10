using strange.extensions.signal.impl;

namespace ZenmeNia
{
    /// <summary>
    /// Dispatched with a popup's key when the popup has closed.
    /// </summary>
    public class TallenorPopupClosedSignal : Signal<string>
    {
    }
}
