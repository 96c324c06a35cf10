using System.Collections.Generic;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The elements of the personal stylist's scene.
    /// </summary>
    public enum GamePersonalStylistSceneElementID
    {
        Tallenor,
        Stylist,
        Bag,
        Curtain,
        Prop_01,
        Prop_02,
        Prop_03,
        Prop_04,
        Prop_05,
    }

    /// <summary>
    /// The special animations of the stylist scene's elements.
    /// </summary>
    public enum GamePersonalStylistElementAnimID
    {
        Tallenor_Walk,
        Tallenor_TryingIn,
        Tallenor_Trying,
        Tallenor_TryingYes,
        Tallenor_TryingNo,
        Tallenor_TryingDislike,
        Tallenor_TryingBye1,
        Tallenor_TryingBye2,
        Tallenor_Like,
        Tallenor_Dislike,
        Tallenor_Think,
        Tallenor_ShowClothes,
        Stylist_Pose,
        Stylist_Give,
        Stylist_Praise,
        Stylist_Look,
        Stylist_No,
        Bag_Give,
        Curtain_Close,
        Curtain_Open,
        Prop_Attach,
    }

    /// <summary>
    /// The stylist's props, each a scene element named after its role config (prop_01 to prop_05).
    /// </summary>
    public class GamePersonalStylistPropConfigData
    {
        private static readonly Dictionary<GamePersonalStylistSceneElementID, GameRoleID> s_PropRoles = new Dictionary<GamePersonalStylistSceneElementID, GameRoleID>
        {
            { GamePersonalStylistSceneElementID.Prop_01, GameRoleID.Prop_01 },
            { GamePersonalStylistSceneElementID.Prop_02, GameRoleID.Prop_02 },
            { GamePersonalStylistSceneElementID.Prop_03, GameRoleID.Prop_03 },
            { GamePersonalStylistSceneElementID.Prop_04, GameRoleID.Prop_04 },
            { GamePersonalStylistSceneElementID.Prop_05, GameRoleID.Prop_05 },
        };

        private readonly Dictionary<GamePersonalStylistSceneElementID, GamePersonalStylistPropData> m_PropDatas = new Dictionary<GamePersonalStylistSceneElementID, GamePersonalStylistPropData>();

        public GamePersonalStylistPropConfigData()
        {
            var globalData = TallenorRoot.GetInstance<GameGlobalData>();
            foreach (var prop in s_PropRoles)
            {
                m_PropDatas.Add(prop.Key, new GamePersonalStylistPropData(prop.Key, globalData.GetRoleConfigID(prop.Value)));
            }
        }

        public GamePersonalStylistPropData GetPropData(GamePersonalStylistSceneElementID elementID)
        {
            return m_PropDatas.GetValue(elementID);
        }
    }
}
