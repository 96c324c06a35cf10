/*
 * Adds a fading glow to a skinned mesh. Create puts a new child object under the source, with its
 * own SkinnedMeshRenderer that shares the source's mesh and draws the glow material loaded from
 * Resources. Update then lowers the glow's alpha from 1 to 0 over Duration seconds and destroys
 * the child once that time is up.
 */
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A glow over a skinned mesh: a copy of the mesh drawn with the glow material, which fades out
    /// and then goes.
    /// </summary>
    public class TallenorSkinnedMeshEffect : MonoBehaviour
    {
        private const string MaterialPath = "effect/skinned_mesh_glow";
        private const float Duration = 0.6f;

        private Material m_Material;
        private float m_Time;

        public static TallenorSkinnedMeshEffect Create(SkinnedMeshRenderer source)
        {
            var effectObject = new GameObject("SkinnedMeshEffect");
            TallenorLoad.SetParent(effectObject, source.transform, TallenorLoad.TransStayOption.Local);
            effectObject.layer = source.gameObject.layer;
            var renderer = effectObject.AddComponent<SkinnedMeshRenderer>();
            renderer.sharedMesh = source.sharedMesh;
            renderer.sharedMaterial = Resources.Load<Material>(MaterialPath);
            var effect = effectObject.AddComponent<TallenorSkinnedMeshEffect>();
            // Reading renderer.material gives the renderer its own material instance, so changing
            // its color fades only this glow and leaves the loaded asset alone.
            effect.m_Material = renderer.material;
            effect.m_Material.color = Color.white;
            return effect;
        }

        private void Update()
        {
            m_Time += Time.deltaTime;
            var color = m_Material.color;
            // For example, 0.3 seconds in, the alpha is 1 - 0.3 / 0.6 = 0.5; past 0.6 seconds it
            // clamps to 0.
            color.a = Mathf.Clamp01(1f - m_Time / Duration);
            m_Material.color = color;
            if (m_Time >= Duration)
            {
                Destroy(gameObject);
            }
        }
    }
}
