using UnityEngine;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// Marks the lever of the stylist's clothes panel, the object that shows and hides it.
    /// </summary>
    public class GamePersonalStylistUIDressLever : MonoBehaviour
    {
        /// <summary>
        /// The lock state of the items the lever shows: rewarded-video unlocks last until cleared.
        /// </summary>
        public class LeverStateModel : ButtonStateData
        {
        }
    }
}
