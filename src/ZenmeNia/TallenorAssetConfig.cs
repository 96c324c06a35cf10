using System;
using System.Collections.Generic;
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace ZenmeNia
{
    /// <summary>
    /// The body slots a dress item covers; items that cover a common slot cannot be worn together.
    /// </summary>
    [Flags]
    public enum TallenorDressCoverLayer
    {
        None = 0,
        Head_Hair = 1 << 0,
        Head_Glasses = 1 << 1,
        Head_Earring = 1 << 2,
        Neck = 1 << 3,
        Body_Upper = 1 << 4,
        Body_Lower = 1 << 5,
        Legs = 1 << 6,
        Feet = 1 << 7,
        Hand = 1 << 8,
    }

    /// <summary>
    /// The game's assets: the dress catalogue, read once from Resources "Dress/dress_config".
    /// </summary>
    public class TallenorAssetControl
    {
        private const string ConfigPath = "Dress/dress_config";

        private TallenorAssetConfigHolder m_ConfigHolder;

        public TallenorAssetConfigHolder ConfigHolder
        {
            get
            {
                if (m_ConfigHolder == null)
                {
                    m_ConfigHolder = new TallenorAssetConfigHolder(Resources.Load<TextAsset>(ConfigPath).text);
                }
                return m_ConfigHolder;
            }
        }
    }

    /// <summary>
    /// The dress catalogue: categories, items, and what each role wears in each theme. Lines:
    /// "category id layers [kept]", "item category id...", "scene role scene category entry...",
    /// "outfit role id..." (see the data file).
    /// </summary>
    public class TallenorAssetConfigHolder
    {
        private readonly Dictionary<string, TallenorDressCategoryHolder> m_Categories = new Dictionary<string, TallenorDressCategoryHolder>();
        private readonly Dictionary<string, TallenorDressItemHolder> m_Items = new Dictionary<string, TallenorDressItemHolder>();
        private readonly Dictionary<string, TallenorRoleDressHolder> m_Roles = new Dictionary<string, TallenorRoleDressHolder>();

        public TallenorAssetConfigHolder(string config)
        {
            foreach (var rawLine in config.Split('\n'))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                switch (words[0])
                {
                    case "category":
                        var category = new TallenorDressCategoryHolder { id = words[1], CoverLayer = ParseLayer(words[2]) };
                        category.IsKept = words.Length > 3 && words[3] == "kept";
                        m_Categories.Add(category.id, category);
                        break;
                    case "item":
                        for (int i = 2; i < words.Length; i++)
                        {
                            AddItem(words[1], words[i]);
                        }
                        break;
                    case "scene":
                        var sceneHolder = GetOrAddRole(words[1]).GetOrAddSceneHolder(words[2], m_Categories.Keys);
                        for (int i = 4; i < words.Length; i++)
                        {
                            sceneHolder.Add(ParseRoleItem(words[3], words[i]));
                        }
                        break;
                    case "outfit":
                        GetOrAddRole(words[1]).DefaultItemIds.AddRange(new ArraySegment<string>(words, 2, words.Length - 2));
                        break;
                }
            }
        }

        private static TallenorDressCoverLayer ParseLayer(string layers)
        {
            var result = TallenorDressCoverLayer.None;
            foreach (var layer in layers.Split('+'))
            {
                result |= (TallenorDressCoverLayer)Enum.Parse(typeof(TallenorDressCoverLayer), layer);
            }
            return result;
        }

        /// <summary>
        /// "id[@layers]": an item of the category, covering the category's layers unless given.
        /// </summary>
        private TallenorDressItemHolder AddItem(string categoryId, string entry)
        {
            var parts = entry.Split('@');
            var category = m_Categories[categoryId];
            var item = new TallenorDressItemHolder
            {
                id = parts[0],
                ParentHolder = category,
                CoverLayer = parts.Length > 1 ? ParseLayer(parts[1]) : category.CoverLayer,
            };
            m_Items.Add(item.id, item);
            category.itemHolders.Add(item);
            return item;
        }

        /// <summary>
        /// "id[:lock:price][@layers]": an item as a role wears it in a theme.
        /// </summary>
        private TallenorRoleDressItemHolder ParseRoleItem(string categoryId, string entry)
        {
            var itemPart = entry.Split('@')[0];
            var parts = itemPart.Split(':');
            var linked = GetItemHolder(parts[0]) ?? AddItem(categoryId, entry.Replace(itemPart, parts[0]));
            return new TallenorRoleDressItemHolder
            {
                id = parts[0],
                LinkedDressItemHolder = linked,
                lockType = parts.Length > 1 ? (TallenorLockType)Enum.Parse(typeof(TallenorLockType), parts[1]) : TallenorLockType.Non,
                price = parts.Length > 2 ? int.Parse(parts[2]) : 0,
            };
        }

        private TallenorRoleDressHolder GetOrAddRole(string roleId)
        {
            var role = GetRoleDressHolder(roleId);
            if (role == null)
            {
                role = new TallenorRoleDressHolder { id = roleId };
                m_Roles.Add(roleId, role);
            }
            return role;
        }

        public TallenorDressItemHolder GetItemHolder(string itemId)
        {
            return itemId == null ? null : m_Items.GetValue(itemId);
        }

        public TallenorRoleDressHolder GetRoleDressHolder(string roleConfigId)
        {
            return roleConfigId == null ? null : m_Roles.GetValue(roleConfigId);
        }

        public TallenorDressCategoryHolder GetCategoryHolder(string categoryId)
        {
            return m_Categories.GetValue(categoryId);
        }
    }

    /// <summary>
    /// A category of dress items, in their order.
    /// </summary>
    public class TallenorDressCategoryHolder
    {
        public string id;
        public List<TallenorDressItemHolder> itemHolders = new List<TallenorDressItemHolder>();
        public TallenorDressCoverLayer CoverLayer;

        /// <summary>
        /// A role always wears an item of a kept category (hair).
        /// </summary>
        public bool IsKept;
    }

    /// <summary>
    /// One dress item of the catalogue: its model and icon are under Resources "Dress/".
    /// </summary>
    public class TallenorDressItemHolder
    {
        public string id;
        public TallenorDressCategoryHolder ParentHolder;
        public TallenorDressCoverLayer CoverLayer;

        public string ModelPath
        {
            get { return "Dress/" + id; }
        }

        public void LoadIconImage(Image image, bool nativeSize)
        {
            TallenorSprite.SetSprite(image, "Dress/Icons/" + id, nativeSize);
        }

        public bool IsCoverLayerConflicted(TallenorDressItemHolder other)
        {
            return IsCoverLayerConflicted(other.CoverLayer);
        }

        public bool IsCoverLayerConflicted(TallenorDressCoverLayer layer)
        {
            return (CoverLayer & layer) != 0;
        }
    }

    /// <summary>
    /// What one role may wear, per theme, and what it wears in a new game.
    /// </summary>
    public class TallenorRoleDressHolder
    {
        /// <summary>
        /// The role config id.
        /// </summary>
        public string id;
        public List<TallenorRoleDressSceneHolder> sceneHolders = new List<TallenorRoleDressSceneHolder>();
        public Dictionary<string, TallenorRoleDressSceneHolder> SceneHolderDic = new Dictionary<string, TallenorRoleDressSceneHolder>();
        public List<string> DefaultItemIds = new List<string>();

        internal TallenorRoleDressSceneHolder GetOrAddSceneHolder(string sceneId, IEnumerable<string> categoryIds)
        {
            var sceneHolder = SceneHolderDic.GetValue(sceneId);
            if (sceneHolder == null)
            {
                sceneHolder = new TallenorRoleDressSceneHolder { id = sceneId, ParentHolder = this };
                foreach (var categoryId in categoryIds)
                {
                    sceneHolder.CategoryItemHolderDic.Add(categoryId, new List<TallenorRoleDressItemHolder>());
                }
                sceneHolders.Add(sceneHolder);
                SceneHolderDic.Add(sceneId, sceneHolder);
            }
            return sceneHolder;
        }

        public List<TallenorRoleDressSceneHolder> GetSceneHoldersContainItem(string categoryId, string itemId)
        {
            return sceneHolders.FindAll(scene => scene.GetItemHolders(categoryId).Exists(item => item.id == itemId));
        }

        /// <summary>
        /// A random outfit from one theme: a dress or a top and bottom, with socks, shoes and an
        /// accessory where the theme has them; only owned items when asked.
        /// </summary>
        public List<string> GetRandomSuitItemIds(bool ownedOnly)
        {
            var ids = new List<string>();
            if (sceneHolders.Count == 0)
            {
                return ids;
            }
            var sceneHolder = sceneHolders[UnityEngine.Random.Range(0, sceneHolders.Count)];
            var categories = UnityEngine.Random.value < 0.5f
                ? new[] { "dress", "sock", "shoes", "accessories" }
                : new[] { "top", "bottom", "sock", "shoes", "accessories" };
            foreach (var categoryId in categories)
            {
                var items = sceneHolder.GetItemHolders(categoryId).FindAll(item => !ownedOnly || item.IsOwned);
                if (items.Count > 0)
                {
                    ids.Add(items[UnityEngine.Random.Range(0, items.Count)].id);
                }
            }
            return ids;
        }

        /// <summary>
        /// The items of the categories the player does not own yet, each once, but for those sold
        /// only in the store; lockedOnly leaves out the free ones.
        /// </summary>
        public List<TallenorRoleDressItemHolder> GetUnOwnedItemHolders(List<string> categoryIds, bool lockedOnly)
        {
            var result = new List<TallenorRoleDressItemHolder>();
            var seen = new HashSet<string>();
            foreach (var sceneHolder in sceneHolders)
            {
                foreach (var categoryId in categoryIds)
                {
                    foreach (var item in sceneHolder.GetItemHolders(categoryId))
                    {
                        var owned = lockedOnly ? item.IsOwned : TallenorRoot.GetInstance<TallenorDressStateModel>().IsItemPurchased(item.id);
                        if (!owned && item.lockType != TallenorLockType.IAP && seen.Add(item.id))
                        {
                            result.Add(item);
                        }
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The items a role wears in one theme, by category.
    /// </summary>
    public class TallenorRoleDressSceneHolder
    {
        /// <summary>
        /// The theme key: divine, move, party, petals, swaggers, urban, stylist.
        /// </summary>
        public string id;
        public TallenorRoleDressHolder ParentHolder;
        public List<TallenorRoleDressItemHolder> itemHolders = new List<TallenorRoleDressItemHolder>();

        /// <summary>
        /// Every category of the catalogue has a list, empty when the theme has none of it.
        /// </summary>
        public Dictionary<string, List<TallenorRoleDressItemHolder>> CategoryItemHolderDic = new Dictionary<string, List<TallenorRoleDressItemHolder>>();

        internal void Add(TallenorRoleDressItemHolder item)
        {
            var categoryItems = CategoryItemHolderDic[item.LinkedDressItemHolder.ParentHolder.id];
            item.ParentHolder = this;
            item.order = categoryItems.Count;
            categoryItems.Add(item);
            itemHolders.Add(item);
        }

        public List<TallenorRoleDressItemHolder> GetItemHolders(string categoryId)
        {
            return CategoryItemHolderDic.GetValue(categoryId) ?? new List<TallenorRoleDressItemHolder>();
        }
    }

    /// <summary>
    /// An item as sold in one theme: its price, lock and place in its category's list.
    /// </summary>
    public class TallenorRoleDressItemHolder
    {
        public string id;
        public int price;
        public TallenorLockType lockType;
        public int order;
        public TallenorRoleDressSceneHolder ParentHolder;
        public TallenorDressItemHolder LinkedDressItemHolder;

        /// <summary>
        /// A free item is everyone's; any other once bought.
        /// </summary>
        public bool IsOwned
        {
            get { return (lockType == TallenorLockType.Non && price == 0) || TallenorRoot.GetInstance<TallenorDressStateModel>().IsItemPurchased(id); }
        }
    }
}
