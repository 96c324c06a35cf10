namespace Game
{
    /// <summary>
    /// Asks for every star still waiting to be collected at once.
    /// </summary>
    public class GameCollectStarSignal : strange.extensions.signal.impl.Signal
    {
    }
}
