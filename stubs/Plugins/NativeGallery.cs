// Stand-in for the NativeGallery plugin: the device gallery picks the file the host chose (Player.PickedFile; null = cancelled).
using UnityEngine;

public static class NativeGallery
{
    public delegate void MediaPickCallback(string path);

    public static void GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        string path = Player.PickedFile;
        Player.PickedFile = null;
        Debug.Log("NativeGallery: " + title + " (" + mime + ") -> " + (path ?? "cancelled"));
        callback(path);
    }
}
