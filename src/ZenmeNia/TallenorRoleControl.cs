using Game;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Builds the game's characters from their role configs (the prefab Roles/&lt;config id&gt;).
    /// </summary>
    public class TallenorRoleControl
    {
        private TallenorRoleEntity m_CurRole;
        private Transform m_RoleHolder;

        /// <summary>
        /// The player's character; it is kept between scenes with its outfit.
        /// </summary>
        public TallenorRoleEntity CurRole
        {
            get
            {
                if (m_CurRole == null)
                {
                    var configId = TallenorRoot.GetInstance<GameGlobalData>().GetRoleConfigID(GameRoleID.Tallenor);
                    m_CurRole = CreateTempRole(configId, configId, RoleHolder);
                    m_CurRole.Dress.KeepOutfitIn(TallenorRoot.GetInstance<TallenorDressStateModel>());
                }
                return m_CurRole;
            }
        }

        private Transform RoleHolder
        {
            get
            {
                if (m_RoleHolder == null)
                {
                    m_RoleHolder = new GameObject("RoleHolder").transform;
                    Object.DontDestroyOnLoad(m_RoleHolder.gameObject);
                }
                return m_RoleHolder;
            }
        }

        /// <summary>
        /// Takes a character back from a scene that ends, hidden, so that it outlives the scene.
        /// </summary>
        public void KeepRole(TallenorRoleEntity role)
        {
            role.transform.SetParent(RoleHolder, false);
            role.gameObject.SetActive(false);
        }

        /// <summary>
        /// A character for one use, under the parent, named as asked.
        /// </summary>
        public TallenorRoleEntity CreateTempRole(string configId, string name, Transform parent = null, bool active = true)
        {
            var roleObject = TallenorLoad.InstantiateOrCreate("Roles/" + configId, parent);
            roleObject.name = name;
            roleObject.SetActive(active);
            var role = roleObject.GetOrAddComponent<TallenorRoleEntity>();
            role.ConfigId = configId;
            return role;
        }
    }
}
