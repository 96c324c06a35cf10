using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Random helpers.
/// </summary>
public static class CCRandom
{
    /// <summary>
    /// An int from min (included) to max (excluded).
    /// </summary>
    public static int Range(int min, int max)
    {
        return Random.Range(min, max);
    }
}

/// <summary>
/// Finds the colliders under a screen position.
/// </summary>
public static class CCCollider
{
    /// <summary>
    /// The components of type T on the objects whose colliders the camera's ray through the screen
    /// position hits, nearest first.
    /// </summary>
    public static List<T> GetComponents<T>(Camera camera, Vector3 screenPos)
    {
        var result = new List<T>();
        if (camera == null)
        {
            return result;
        }
        var hits = Physics.RaycastAll(camera.ScreenPointToRay(screenPos));
        System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        foreach (var hit in hits)
        {
            var component = hit.collider.GetComponent<T>();
            if (component != null)
            {
                result.Add(component);
            }
        }
        return result;
    }

    /// <summary>
    /// Whether the camera's ray through the pointer's screen position hits the collider.
    /// </summary>
    public static bool IsTouchCollider(Camera camera, Collider collider)
    {
        RaycastHit hit;
        return camera != null && collider != null && collider.enabled
            && collider.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue);
    }
}

/// <summary>
/// Tweened actions on GameObjects.
/// </summary>
public static class CCAction
{
    /// <summary>
    /// Stops every action running on the object.
    /// </summary>
    public static void Stop(GameObject target)
    {
        LeanTween.cancel(target);
    }

    public static LTDescr MoveLocalY(GameObject target, float y, float time, LeanTweenType ease)
    {
        return LeanTween.moveLocalY(target, y, time).setEase(ease);
    }
}
