using UnityEngine;

namespace Game
{
    public enum GameInstaFilterType
    {
        Warm,
        Cool,
        Vintage,
        Mono,
        Bright,
        Rose,
    }

    /// <summary>
    /// A photo filter: a tint, a saturation (0 grey, 1 unchanged) and a brightness, drawn by the
    /// photo filter shader.
    /// </summary>
    public class GameInstaFilterData
    {
        public const string ShaderName = "UI/PhotoFilter";

        public Color Tint { get; private set; }
        public float Saturation { get; private set; }
        public float Brightness { get; private set; }

        public GameInstaFilterData(Color tint, float saturation, float brightness)
        {
            Tint = tint;
            Saturation = saturation;
            Brightness = brightness;
        }

        /// <summary>
        /// A new material of the filter for one image.
        /// </summary>
        public Material GenerateFilterMaterial()
        {
            var material = new Material(Shader.Find(ShaderName));
            material.color = Tint;
            material.SetFloat("_Saturation", Saturation);
            material.SetFloat("_Brightness", Brightness);
            return material;
        }
    }
}
