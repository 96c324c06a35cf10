using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A character: its config, body, what it wears and its animation.
    /// </summary>
    public class TallenorRoleEntity : MonoBehaviour
    {
        public string ConfigId { get; set; }

        public TallenorRoleAnimation Animation
        {
            get { return gameObject.GetOrAddComponent<TallenorRoleAnimation>(); }
        }

        public TallenorRoleBody Body
        {
            get { return gameObject.GetOrAddComponent<TallenorRoleBody>(); }
        }

        public TallenorRoleDress Dress
        {
            get { return gameObject.GetOrAddComponent<TallenorRoleDress>(); }
        }

        public TallenorAssetControl assetControl
        {
            get { return TallenorRoot.GetInstance<TallenorAssetControl>(); }
        }

        /// <summary>
        /// Puts the character under the parent, keeping its local placement.
        /// </summary>
        public void SetParent(Transform parent)
        {
            transform.SetParent(parent, false);
        }
    }
}
