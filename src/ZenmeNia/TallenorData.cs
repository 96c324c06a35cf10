using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Random picks from lists, and lists made of one value.
    /// </summary>
    public static class TallenorData
    {
        /// <summary>
        /// A random item of the list; the type's default for an empty list.
        /// </summary>
        public static T GetRandomItem<T>(List<T> list)
        {
            return list.GetRandomItem();
        }

        /// <summary>
        /// A list of count items, each the value.
        /// </summary>
        public static List<T> CreateList<T>(int count, T value)
        {
            var list = new List<T>(count);
            for (var i = 0; i < count; i++)
            {
                list.Add(value);
            }
            return list;
        }
    }
}
