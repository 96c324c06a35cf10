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
    /// The stylist's props, each a character of its own named after its role config (prop_01 to
    /// prop_05): its animator, the clip the main role plays while it is attached, its attach clip
    /// and the bone of the main role that then holds it.
    /// </summary>
    public class GamePersonalStylistPropConfigData
    {
        /// <summary>
        /// Per prop, in order: the bone that holds it, and whether the contest leaves it out (the
        /// pet walks beside the role).
        /// </summary>
        private static readonly string[] s_BindBones = { "Bip001 R Hand", "Bip001 R Hand", "Bip001 Head", "Bip001 Spine", "Bip001 L Hand" };
        private static readonly bool[] s_HideInContest = { false, false, false, false, true };

        private readonly Dictionary<GamePersonalStylistSceneElementID, GamePersonalStylistPropData> m_PropDatas = new Dictionary<GamePersonalStylistSceneElementID, GamePersonalStylistPropData>();

        public GamePersonalStylistPropConfigData()
        {
            var globalData = TallenorRoot.GetInstance<GameGlobalData>();
            for (int i = 0; i < s_BindBones.Length; i++)
            {
                var elementId = GamePersonalStylistSceneElementID.Prop_01 + i;
                var configId = globalData.GetRoleConfigID(GameRoleID.Prop_01 + i);
                var data = new GamePersonalStylistPropData(elementId, configId)
                {
                    AnimatorAssetPath = "personal_" + configId + "_animator",
                    BindBoneName = s_BindBones[i],
                    RoleAnimData = new CCAnimationData("take_" + configId),
                    HideInContest = s_HideInContest[i],
                };
                data.AddSpecialAnimData(GamePersonalStylistElementAnimID.Prop_Attach, new CCAnimationData("attach"));
                m_PropDatas.Add(elementId, data);
            }
        }

        public GamePersonalStylistPropData GetPropData(GamePersonalStylistSceneElementID elementID)
        {
            return m_PropDatas.GetValue(elementID);
        }

        public GamePersonalStylistPropData GetPropData(string propId)
        {
            foreach (var data in m_PropDatas.Values)
            {
                if (data.ElementName == propId)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// The prop's character, under the role until it is bound to its bone.
        /// </summary>
        public TallenorRoleEntity AddPropToRole(string propId, TallenorRoleEntity role)
        {
            var prop = TallenorRoot.GetInstance<TallenorRoleControl>().CreateTempRole(propId, propId, role.transform);
            prop.Animation.SetAnimatorController(GetPropData(propId).AnimatorAssetPath);
            return prop;
        }

        public void BindPropInRole(TallenorRoleEntity prop, GamePersonalStylistPropData data, TallenorRoleEntity role)
        {
            prop.SetParent(role.Body.GetBone(data.BindBoneName));
        }
    }
}
