using System;
using System.Collections;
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

    public static void ForEach<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, Action<TValue> action)
    {
        dictionary.Values.ForEach(action);
    }

    public static void ForEach<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, Action<TKey, TValue> action)
    {
        foreach (var pair in dictionary)
        {
            action(pair.Key, pair.Value);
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

    /// <summary>
    /// A random item of the list; the type's default for an empty list.
    /// </summary>
    public static T GetRandomItem<T>(this IList<T> list)
    {
        return list.Count == 0 ? default(T) : list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Destroys every child (at the end of the frame, as Destroy does).
    /// </summary>
    public static void RemoveAllChildren(this Transform transform)
    {
        foreach (Transform child in transform)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    public static void SetSize(this RectTransform rectTransform, Vector2 size)
    {
        rectTransform.sizeDelta = size;
    }

    public static Vector2 GetSize(this RectTransform rectTransform)
    {
        return rectTransform.rect.size;
    }

    public static void SetHeight(this RectTransform rectTransform, float height)
    {
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
    }

    /// <summary>
    /// Puts the object in the pose of the clip (the default clip when null) at the time; the clip
    /// goes on playing from there only when asked.
    /// </summary>
    public static void Sample(this Animation animation, float time, string clipName, bool keepPlaying)
    {
        var state = animation[clipName ?? animation.clip.name];
        state.enabled = true;
        state.time = time;
        animation.Sample();
        state.enabled = keepPlaying;
    }

    /// <summary>
    /// Plays the clip; yielded, it waits until the clip has stopped.
    /// </summary>
    public static IEnumerator WaitForPlay(this Animation animation, string clipName)
    {
        animation.Play(clipName);
        while (animation.IsPlaying(clipName))
        {
            yield return null;
        }
    }

    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        var component = gameObject.GetComponent<T>();
        return component != null ? component : gameObject.AddComponent<T>();
    }
}
