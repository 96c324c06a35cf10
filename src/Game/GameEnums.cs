namespace Game
{
    public enum GameRoleID
    {
        Tallenor,
        Stylist,
        Prop_01,
        Prop_02,
        Prop_03,
        Prop_04,
        Prop_05,
        Contest_guide,
    }

    /// <summary>
    /// Where the current scene was entered from.
    /// </summary>
    public enum SceneEntryFrom
    {
        None,
        From_Other,
        From_Done_Click,
    }

    public enum SceneProgressType
    {
        Progress_2,
    }

    /// <summary>
    /// The store products; the _A and _B products belong to the test groups of GPType.
    /// </summary>
    public enum TallenorStoreID
    {
        None,
        FullVersion,
        FullVersion_A,
        FullVersion_B,
        AllItems,
        AllItems_A,
        Contest,
        Contest_A,
        HairSalon,
        HairSalon_A,
        MoveitDU,
        MoveitDU_A,
        SwaggersDU,
        SwaggersDU_A,
        DivineDU,
        DivineDU_A,
        Stylist,
        Stylist_A,
    }

    /// <summary>
    /// The sounds and music; the name of each value is the name of its clip under Resources/Audio.
    /// </summary>
    public enum TallenorAudioID
    {
        None,
        outfit_of_the_day_cover_map_music,
        outfit_of_the_day_activites_music,
        outfit_of_the_day_photo_music,
        Box_Open,
        Button_Click_01,
        Button_Click_03,
        Button_Click_04,
        Button_Click_07,
        Coins_Drop,
        Contest_Cards_In,
        Contest_Cheering,
        Contest_Counting_Down,
        Contest_Miss,
        Contest_Not_Winning,
        Contest_Plosive,
        Contest_Score_Raising,
        Contest_VS_In,
        Fireworks,
        Hair_Salon_Blower,
        Hair_Salon_Shampoo,
        Hair_Salon_Shower_Head,
        Open_Coins,
        Open_Fans,
        Stylist_Lever,
    }

    public enum TallenorUIButtonID
    {
        None,
        Common_Back,
        Common_Complete,
        Common_Next,
        Map_DailyBonus,
        Map_HeartBar,
        Map_Ranking,
        Map_Store,
        Map_StylingClose,
        PersonalStylist_DressLever,
        PersonalStylist_DressNext,
        PersonalStylist_DressPrev,
        Popup_Save,
    }

    /// <summary>
    /// The narrator's texts and layouts.
    /// </summary>
    public enum AsideType
    {
        Contest_SelectPhoto,
        Contest_VoteForOther,
        Contest_ResultAre,
        Contest_VIPVoteEnd,
        Contest_Ready,
        Map_VIP_Result,
    }
}
