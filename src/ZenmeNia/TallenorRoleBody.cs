/*
 * Maps fixed part ids to object names and resolves each one by a depth-first name search of the
 * role's hierarchy, making any part that is missing. Renderers are found or made directly under
 * the role. Bones are resolved under the root bone, which is found or made first. Nothing is
 * cached, so every call searches again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Each value needs an entry in s_RendererNames, or GetRenderer throws on the dictionary
    /// lookup.
    /// </summary>
    public enum TallenorRoleRendererID
    {
        Head,
        Eyelash,
        EyeBall,
        Body,
        Eyebrow,
    }

    /// <summary>
    /// Each value needs an entry in s_BoneNames, or GetBone throws on the dictionary lookup.
    /// </summary>
    public enum TallenorRoleBoneID
    {
        Root,
        Body,
        Head,
    }

    /// <summary>
    /// A character's body: its skinned meshes and bones, found by name in the role's hierarchy
    /// (a role without one gets it made, with a blank mesh).
    /// </summary>
    public class TallenorRoleBody : MonoBehaviour
    {
        private static readonly Dictionary<TallenorRoleRendererID, string> s_RendererNames = new Dictionary<TallenorRoleRendererID, string>
        {
            { TallenorRoleRendererID.Head, "head" },
            { TallenorRoleRendererID.Eyelash, "eyelash" },
            { TallenorRoleRendererID.EyeBall, "eyeball" },
            { TallenorRoleRendererID.Body, "body" },
            { TallenorRoleRendererID.Eyebrow, "eyebrow" },
        };

        private static readonly Dictionary<TallenorRoleBoneID, string> s_BoneNames = new Dictionary<TallenorRoleBoneID, string>
        {
            { TallenorRoleBoneID.Root, "Bip001" },
            { TallenorRoleBoneID.Body, "Bip001 Spine" },
            { TallenorRoleBoneID.Head, "Bip001 Head" },
        };

        public SkinnedMeshRenderer GetRenderer(TallenorRoleRendererID id)
        {
            var part = FindOrCreate(s_RendererNames[id], transform);
            var renderer = part.GetComponent<SkinnedMeshRenderer>();
            // A renderer made here gets an empty mesh and a new Standard material, and a later
            // call finds this same component.
            if (renderer == null)
            {
                renderer = part.gameObject.AddComponent<SkinnedMeshRenderer>();
                renderer.sharedMesh = new Mesh();
                renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            }
            return renderer;
        }

        /// <summary>
        /// A missing bone is made under the root bone.
        /// </summary>
        public Transform GetBone(TallenorRoleBoneID id)
        {
            // The root is resolved first so that a missing bone such as Head is made under it; for
            // Root no second lookup runs.
            var root = FindOrCreate(s_BoneNames[TallenorRoleBoneID.Root], transform);
            return id == TallenorRoleBoneID.Root ? root : FindOrCreate(s_BoneNames[id], root);
        }

        /// <summary>
        /// The bone of that name; a missing one is made under the root bone.
        /// </summary>
        public Transform GetBone(string name)
        {
            return FindOrCreate(name, GetBone(TallenorRoleBoneID.Root));
        }

        private Transform FindOrCreate(string name, Transform parent)
        {
            // The search starts at the role, not at parent, so a part of that name anywhere under
            // the role is returned; parent only decides where a new part goes.
            var found = Find(transform, name);
            if (found == null)
            {
                found = new GameObject(name).transform;
                TallenorLoad.SetParent(found, parent, TallenorLoad.TransStayOption.Local);
            }
            return found;
        }

        private static Transform Find(Transform parent, string name)
        {
            // Depth first in child order, so when names repeat the first match wins; the role's
            // own object is never matched.
            foreach (Transform child in parent)
            {
                var found = child.name == name ? child : Find(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
