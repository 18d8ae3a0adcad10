// Stand-in for the NativeGallery plugin: the device gallery picks the file the host chose (Player.PickedFile; null = cancelled).
using UnityEngine;

public static class NativeGallery
{
    public delegate void MediaPickCallback(string path);

    public static void GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        string path = Player.PickedFile;
        Player.PickedFile = null;
        // The gallery offers only files of the asked type ("image/*": every image).
        string type = "image/" + System.IO.Path.GetExtension(path ?? "").TrimStart('.').ToLowerInvariant().Replace("jpg", "jpeg");
        if (mime != "image/*" && mime != type) path = null;
        Debug.Log("NativeGallery: " + title + " (" + mime + ") -> " + (path ?? "cancelled"));
        callback(path);
    }
}
