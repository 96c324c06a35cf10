namespace Game
{
    /// <summary>
    /// The settings of the contest's catwalk round.
    /// </summary>
    public class GameGLDMiniGameData
    {
        /// <summary>
        /// The share of prompts that must not be tapped, and the wait between prompts (besides
        /// their rise and fall).
        /// </summary>
        public class ShootData
        {
            public float BadRatio;
            public float IntervalTime;
        }
    }
}
