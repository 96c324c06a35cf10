using System.IO;
using UnityEngine;

/// <summary>
/// Camera shots into textures, and textures saved as PNG files in the persistent data folder.
/// </summary>
public static class CCShot
{
    /// <summary>
    /// The rect of the screen as the cameras draw it, in their order.
    /// </summary>
    public static Texture2D CaptureCameras(Rect rect, Camera[] cameras)
    {
        return Shot(Screen.width, Screen.height, rect, TextureFormat.RGB24, cameras);
    }

    public static Texture2D GetScreenShotWithRect(Rect rect, Camera camera, TextureFormat format)
    {
        return Shot(Screen.width, Screen.height, rect, format, camera);
    }

    /// <summary>
    /// The whole view of the camera, width pixels wide with the screen's aspect.
    /// </summary>
    public static Texture2D GetScreenShotWithWidth(int width, Camera camera, TextureFormat format)
    {
        int height = Mathf.RoundToInt((float)width * Screen.height / Screen.width);
        return Shot(width, height, new Rect(0, 0, width, height), format, camera);
    }

    private static Texture2D Shot(int width, int height, Rect rect, TextureFormat format, params Camera[] cameras)
    {
        var target = new RenderTexture(width, height, 24);
        foreach (var camera in cameras)
        {
            var old = camera.targetTexture;
            camera.targetTexture = target;
            camera.Render();
            camera.targetTexture = old;
        }
        var active = RenderTexture.active;
        RenderTexture.active = target;
        var texture = new Texture2D((int)rect.width, (int)rect.height, format, false);
        texture.ReadPixels(rect, 0, 0);
        texture.Apply();
        RenderTexture.active = active;
        target.Release();
        Object.Destroy(target);
        return texture;
    }

    /// <summary>
    /// A copy of the texture resampled (bilinear) to the size.
    /// </summary>
    public static Texture2D ScaleTexture(Texture2D source, int width, int height)
    {
        var result = new Texture2D(width, height, TextureFormat.RGBA32, false);
        var pixels = new Color[width * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                pixels[y * width + x] = source.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height);
            }
        }
        result.SetPixels(pixels);
        result.Apply();
        return result;
    }

    /// <summary>
    /// Writes the texture as PNG under the file name in the persistent data folder; gives its path.
    /// </summary>
    public static string SaveTexture(string fileName, Texture2D texture)
    {
        var path = Path.Combine(Application.persistentDataPath, fileName);
        File.WriteAllBytes(path, texture.EncodeToPNG());
        return path;
    }

    public static void SaveTextureToPersistentDataPath(Texture2D texture, string name)
    {
        SaveTexture(name + ".png", texture);
    }

    public static string GetTexturePersistentDataPath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name + ".png");
    }
}
