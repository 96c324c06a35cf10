namespace Game
{
    /// <summary>
    /// The game's scenes; the name of each value is the name of its engine scene.
    /// </summary>
    public enum TallenorSceneID
    {
        None,
        Map,
        Contest,
        Makeup,
        Hairsalon,
        PersonalStylist,
        DressupUrban,
        DressupSwagger,
        DressupParty,
        DressupDivine,
        DressupPetal,
        DressupMove,
    }
}
