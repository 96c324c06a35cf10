namespace Game
{
    /// <summary>
    /// The test group the player is in; Normal is the default group.
    /// </summary>
    public enum GPType
    {
        Normal,
        Test_A,
        Test_B,
    }
}
