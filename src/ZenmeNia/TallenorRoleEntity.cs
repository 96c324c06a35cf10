using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A character: its config and its animation.
    /// </summary>
    public class TallenorRoleEntity : MonoBehaviour
    {
        public string ConfigId { get; set; }

        public TallenorRoleAnimation Animation
        {
            get { return gameObject.GetOrAddComponent<TallenorRoleAnimation>(); }
        }
    }
}
