using UnityEngine;
using UnityEngine.UI;

namespace ZenmeNia
{
    /// <summary>
    /// Sets images from sprites loaded by their Resources path.
    /// </summary>
    public static class TallenorSprite
    {
        public static void SetSprite(Image image, string path, bool nativeSize = false)
        {
            image.sprite = Resources.Load<Sprite>(path);
            if (nativeSize)
            {
                image.SetNativeSize();
            }
        }
    }
}
