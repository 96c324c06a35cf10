using strange.extensions.signal.impl;

namespace ZenmeNia
{
    /// <summary>
    /// A scene's setup starts (false) and is done (true).
    /// </summary>
    public class TallenorSceneInitFinishSignal : Signal<bool>
    {
    }
}
