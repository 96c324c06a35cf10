namespace Game
{
    /// <summary>
    /// The two ways through the crossing.
    /// </summary>
    public enum GameTrafficDirection
    {
        South_North,
        Ease_West,
    }

    public enum GameTrafficLightType
    {
        Red,
        Green,
        Yellow,
    }
}
