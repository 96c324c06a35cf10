using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A worn dress item: its model on the role and the model's skinned meshes.
    /// </summary>
    public class TallenorDressItemModelSet
    {
        public TallenorDressItemHolder ItemHolder;
        public GameObject Model;
        public List<SkinnedMeshRenderer> ItemRenderers;
    }

    /// <summary>
    /// What a character wears. Putting an item on takes off every worn item whose cover layer
    /// conflicts with it; models load at once, so an item is worn when AddDressItem returns. The
    /// main role keeps its outfit in the dress state model.
    /// </summary>
    public class TallenorRoleDress : MonoBehaviour
    {
        private readonly List<TallenorDressItemModelSet> m_Worn = new List<TallenorDressItemModelSet>();
        private readonly Dictionary<string, string> m_ReplacedIds = new Dictionary<string, string>();
        private TallenorDressStateModel m_OutfitModel;

        private TallenorRoleEntity Role
        {
            get { return GetComponent<TallenorRoleEntity>(); }
        }

        private static TallenorAssetConfigHolder Config
        {
            get { return TallenorRoot.GetInstance<TallenorAssetControl>().ConfigHolder; }
        }

        public TallenorRoleDressHolder DressHolder
        {
            get { return Config.GetRoleDressHolder(Role.ConfigId); }
        }

        /// <summary>
        /// Item models load at once (LoadModel), so the dress is never part-loaded.
        /// </summary>
        public bool DressIsLoading
        {
            get { return false; }
        }

        /// <summary>
        /// Dresses the role in the outfit saved in the model (the role's new-game outfit when none
        /// is saved), and saves it there on every change from now on.
        /// </summary>
        public void KeepOutfitIn(TallenorDressStateModel outfitModel)
        {
            var saved = outfitModel.WornItemIds;
            AddDressItem(saved ?? (DressHolder != null ? DressHolder.DefaultItemIds : new List<string>()));
            m_OutfitModel = outfitModel;
            SaveOutfit();
        }

        public TallenorRoleDressSceneHolder GetDressSceneHolder(string sceneKey)
        {
            return DressHolder.SceneHolderDic.GetValue(sceneKey);
        }

        public bool ItemIsDressed(string itemId)
        {
            return GetDressItem(itemId) != null;
        }

        public void AddDressItem(string itemId, Action<TallenorDressItemModelSet> onReady = null)
        {
            var itemHolder = Config.GetItemHolder(itemId);
            if (itemHolder == null)
            {
                Debug.LogError("TallenorRoleDress: no dress item " + itemId);
                return;
            }
            var modelSet = GetDressItem(itemId);
            if (modelSet == null)
            {
                var replaced = m_Worn.FindAll(worn => worn.ItemHolder.IsCoverLayerConflicted(itemHolder));
                replaced.ForEach(TakeOff);
                m_ReplacedIds[itemId] = replaced.Find(worn => worn.ItemHolder.ParentHolder == itemHolder.ParentHolder)?.ItemHolder.id;
                modelSet = LoadModel(itemHolder);
                m_Worn.Add(modelSet);
                SaveOutfit();
            }
            if (onReady != null)
            {
                onReady(modelSet);
            }
        }

        public void AddDressItem(List<string> itemIds)
        {
            itemIds.ForEach(itemId => AddDressItem(itemId));
        }

        /// <summary>
        /// Takes the item off; a kept category left empty gets back the item that this one replaced,
        /// else the role's new-game item.
        /// </summary>
        public void RemoveDressItem(string itemId, Action onDone = null)
        {
            var modelSet = GetDressItem(itemId);
            if (modelSet != null)
            {
                TakeOff(modelSet);
                var category = modelSet.ItemHolder.ParentHolder;
                if (category.IsKept && GetDressIdsByCategory(category.id).Count == 0 && DressHolder != null)
                {
                    var backId = m_ReplacedIds.GetValue(itemId) ?? DressHolder.DefaultItemIds.Find(id => Config.GetItemHolder(id).ParentHolder == category);
                    if (backId != null)
                    {
                        m_Worn.Add(LoadModel(Config.GetItemHolder(backId)));
                    }
                }
                SaveOutfit();
            }
            if (onDone != null)
            {
                onDone();
            }
        }

        public void RemoveDressItem(List<string> itemIds)
        {
            itemIds.ForEach(itemId => RemoveDressItem(itemId));
        }

        public TallenorDressItemModelSet GetDressItem(string itemId)
        {
            return m_Worn.Find(worn => worn.ItemHolder.id == itemId);
        }

        public List<TallenorDressItemModelSet> GetAllDressItems()
        {
            return new List<TallenorDressItemModelSet>(m_Worn);
        }

        public List<TallenorDressItemModelSet> GetDressItemsByCategory(string categoryId)
        {
            return m_Worn.FindAll(worn => worn.ItemHolder.ParentHolder.id == categoryId);
        }

        public List<string> GetDressIdsByCategory(string categoryId)
        {
            return GetDressItemsByCategory(categoryId).ConvertAll(worn => worn.ItemHolder.id);
        }

        /// <summary>
        /// Shows or hides the worn items that cover any slot of the layer.
        /// </summary>
        public void SetDressItemsActiveByCoverLayer(TallenorDressCoverLayer layer, bool active)
        {
            m_Worn.FindAll(worn => worn.ItemHolder.IsCoverLayerConflicted(layer)).ForEach(worn => worn.Model.SetActive(active));
        }

        /// <summary>
        /// The item's model (Resources "Dress/&lt;id&gt;", or a blank skinned mesh) under the role;
        /// a mesh without a material gets one with the item's texture.
        /// </summary>
        private TallenorDressItemModelSet LoadModel(TallenorDressItemHolder itemHolder)
        {
            var model = TallenorLoad.InstantiateOrCreate(itemHolder.ModelPath, transform, TallenorLoad.TransStayOption.Local);
            model.name = itemHolder.id;
            var renderers = new List<SkinnedMeshRenderer>(model.GetComponentsInChildren<SkinnedMeshRenderer>(true));
            if (renderers.Count == 0)
            {
                var renderer = model.AddComponent<SkinnedMeshRenderer>();
                renderer.sharedMesh = new Mesh();
                renderers.Add(renderer);
            }
            foreach (var renderer in renderers)
            {
                if (renderer.sharedMaterial == null)
                {
                    renderer.sharedMaterial = new Material(Shader.Find("Standard"));
                    renderer.sharedMaterial.mainTexture = Resources.Load<Texture2D>("Dress/Textures/" + itemHolder.id);
                }
            }
            return new TallenorDressItemModelSet { ItemHolder = itemHolder, Model = model, ItemRenderers = renderers };
        }

        private void TakeOff(TallenorDressItemModelSet modelSet)
        {
            m_Worn.Remove(modelSet);
            modelSet.Model.transform.SetParent(null, false);
            Destroy(modelSet.Model);
        }

        private void SaveOutfit()
        {
            if (m_OutfitModel != null)
            {
                m_OutfitModel.WornItemIds = m_Worn.ConvertAll(worn => worn.ItemHolder.id);
            }
        }
    }
}
