using UnityEngine;

/// <summary>
/// Ray casts from the screen into the scene, and positions carried from one camera's view to
/// another's.
/// </summary>
public static class TallenorRay
{
    /// <summary>
    /// The nearest collider under the screen position, seen by the main camera; null if none.
    /// </summary>
    public static Collider RaycastByScreenPos(Vector2 screenPos)
    {
        var camera = Camera.main;
        RaycastHit hit;
        if (camera == null || !Physics.Raycast(camera.ScreenPointToRay(screenPos), out hit))
        {
            return null;
        }
        return hit.collider;
    }

    /// <summary>
    /// The point that the camera "to" shows where the camera "from" shows the world position,
    /// on the plane through the world origin facing "to".
    /// </summary>
    public static Vector3 ConvertCameraPos(Vector3 worldPos, Camera from, Camera to)
    {
        var screen = from.WorldToScreenPoint(worldPos);
        var depth = Vector3.Dot(-to.transform.position, to.transform.forward);
        return to.ScreenToWorldPoint(new Vector3(screen.x, screen.y, depth));
    }
}
