using UnityEngine;
using ZenmeNia;

/// <summary>
/// Textures made sprites, objects destroyed, and positions carried between the scene and the UI.
/// </summary>
public static class CCTool
{
    public static Sprite TextureToSprite(this Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Destroys the object, if it still exists.
    /// </summary>
    public static void DestroyObject(GameObject go)
    {
        if (go != null)
        {
            Object.Destroy(go);
        }
    }

    /// <summary>
    /// The UI position over the scene position the main camera shows.
    /// </summary>
    public static Vector3 GetSceneToUIWorldPos(Vector3 scenePos)
    {
        return TallenorRay.ConvertCameraPos(scenePos, Camera.main, TallenorMainController.UICamera);
    }

    /// <summary>
    /// The UI position under the screen position.
    /// </summary>
    public static Vector3 GetScreenToUIWorldPos(Vector2 screenPos)
    {
        var camera = TallenorMainController.UICamera;
        var depth = Vector3.Dot(-camera.transform.position, camera.transform.forward);
        return camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, depth));
    }
}
