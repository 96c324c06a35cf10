using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extension methods the game's scripts call on collections, transforms and objects.
/// </summary>
public static class TallenorExtensions
{
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (var item in source)
        {
            action(item);
        }
    }

    /// <summary>
    /// The value stored under the key, or the type's default when the key is missing.
    /// </summary>
    public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
    {
        TValue value;
        dictionary.TryGetValue(key, out value);
        return value;
    }

    public static void SetLocal_X(this Transform transform, float x)
    {
        var position = transform.localPosition;
        transform.localPosition = new Vector3(x, position.y, position.z);
    }

    public static void SetLocal_Y(this Transform transform, float y)
    {
        var position = transform.localPosition;
        transform.localPosition = new Vector3(position.x, y, position.z);
    }

    public static void AddLocal_X(this Transform transform, float x)
    {
        transform.localPosition += new Vector3(x, 0f, 0f);
    }

    public static void AddLocal_Y(this Transform transform, float y)
    {
        transform.localPosition += new Vector3(0f, y, 0f);
    }

    /// <summary>
    /// Puts the object and everything under it on the layer.
    /// </summary>
    public static void SetSelfAndChildLayer(this Transform transform, int layer)
    {
        transform.gameObject.layer = layer;
        foreach (Transform child in transform)
        {
            child.SetSelfAndChildLayer(layer);
        }
    }

    public static Vector2 GetSize(this RectTransform rectTransform)
    {
        return rectTransform.rect.size;
    }

    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        var component = gameObject.GetComponent<T>();
        return component != null ? component : gameObject.AddComponent<T>();
    }
}
