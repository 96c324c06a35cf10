// Stand-ins for the publisher's interstitial locations and rate-us service, and for the device-photo
// plugin's album save (none of them is available here). A location is its name; the rate-us service
// only keeps whether the player asked never to be asked again; the save copies the image file into
// the device album (a folder under the persistent data path) and calls back at once.
using System;
using System.IO;
using UnityEngine;

namespace TabTale
{
    public class ApplicationLocation
    {
        public string Name { get; private set; }

        public static ApplicationLocation NameToEvent(string name)
        {
            return new ApplicationLocation { Name = name };
        }
    }

    public interface IRateUsService
    {
    }

    public class RateUsService : IRateUsService
    {
        public bool NeverShow { get; set; }
    }

    public static class DevicePhotoAlbum
    {
        /// <summary>
        /// Saves the image file at the path to the device's photo album; the callback learns whether it was saved.
        /// </summary>
        public static void Save(string path, Action<bool> onDone)
        {
            var album = Path.Combine(Application.persistentDataPath, "Album");
            Directory.CreateDirectory(album);
            File.Copy(path, Path.Combine(album, Path.GetFileName(path)), true);
            onDone?.Invoke(true);
        }
    }
}
