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

    public static bool Bool
    {
        get { return Random.value < 0.5f; }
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

    /// <summary>
    /// Whether the camera's ray through the screen position hits the collider.
    /// </summary>
    public static bool GetHitEnable(Collider collider, Vector3 screenPos, Camera camera)
    {
        return GetColliderHit(collider, screenPos, camera).collider != null;
    }

    /// <summary>
    /// The nearest collider under the current touch (else the mouse), seen by the main camera.
    /// </summary>
    public static RaycastHit GetTouchHit()
    {
        RaycastHit hit;
        var screenPos = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
        Physics.Raycast(Camera.main.ScreenPointToRay(screenPos), out hit);
        return hit;
    }

    /// <summary>
    /// Where the ray through the screen position (main camera unless given) hits the collider;
    /// no collider in the result when it misses.
    /// </summary>
    public static RaycastHit GetColliderHit(Collider collider, Vector3 screenPos, Camera camera = null)
    {
        RaycastHit hit;
        collider.Raycast((camera ?? Camera.main).ScreenPointToRay(screenPos), out hit, float.MaxValue);
        return hit;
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

    public static LTDescr ScaleTo(GameObject target, Vector3 scale, float time, LeanTweenType ease)
    {
        return LeanTween.scale(target, scale, time).setEase(ease);
    }
}
