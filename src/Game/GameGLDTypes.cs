using strange.extensions.signal.impl;

namespace Game
{
    /// <summary>
    /// The game's persisted timers; their durations are in GameGLDTimerUnit.
    /// </summary>
    public enum GameGLDTimerID
    {
        DailyGift,
        PersonalStylist,
        ContestStageNormal,
        ContestStageVIP,
        ContestStageVIPResult,
    }

    /// <summary>
    /// The styling scenes whose completions are counted; every dress-up scene counts as Dressup.
    /// </summary>
    public enum GameGLDSceneType
    {
        Dressup,
        Makeup,
        Hairsalon,
        Contest,
    }

    /// <summary>
    /// Dispatched by GameGLDControl once each time a timing timer reaches its target.
    /// </summary>
    public class GameGLDTimerTargetReachedSignal : Signal<GameGLDTimerID>
    {
    }
}
