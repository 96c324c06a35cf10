using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Marks an object that shows dress items loaded for its views.
    /// </summary>
    public class TallenorDressItemLoader : MonoBehaviour
    {
    }
}
