using System;
using strange.extensions.signal.impl;

/// <summary>
/// Saves the image file at the path to the device's photo album; the callback learns whether it was saved.
/// </summary>
public class SaveImageSignal : Signal<string, Action<bool>>
{
    public SaveImageSignal()
    {
        AddListener(TabTale.DevicePhotoAlbum.Save);
    }
}
