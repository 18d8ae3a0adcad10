// Engine stand-in: UnityEngine's Texture, Texture2D (real pixels, PNG/JPG through StbImageSharp/StbImageWriteSharp), Sprite,
// RenderTexture, Material, Camera (renders blank pixels), WebCamTexture (blank frames), MeshFilter/Mesh; no Unity code.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public abstract class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        internal Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = Math.Max(1, width);
            this.height = Math.Max(1, height);
            pixels = new Color32[this.width * this.height];
            var blank = new Color32(205, 205, 205, 255);
            for (int i = 0; i < pixels.Length; i++) pixels[i] = blank;
        }
        internal override Object CloneAsset()
        {
            var t = (Texture2D)base.CloneAsset();
            t.pixels = (Color32[])pixels.Clone();
            return t;
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge, whereas Unity wraps or clamps
        /// them by the texture's wrapMode, which defaults to Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public Color[] GetPixels() => GetPixels(0, 0, width, height);
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        /// <summary>
        /// Does nothing, while Unity uploads changed pixels to the GPU; here reads and encodes use
        /// the pixel array directly.
        /// </summary>
        public void Apply() { }
        public bool Resize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; return true; }
        /// <summary>
        /// The format and mipmap arguments are ignored, unlike Unity; the pixels stay Color32.
        /// </summary>
        public bool Resize(int w, int h, TextureFormat f, bool hasMipMap) => Resize(w, h);

        // Reads from RenderTexture.active, whose pixels are blank: the camera renders nothing.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, Color.black);
        }

        // Unity rows run bottom-up; image files run top-down.
        public bool LoadImage(byte[] data)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            width = img.Width; height = img.Height;
            pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int s = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            return true;
        }
        byte[] Raw()
        {
            var d = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    int o = ((height - 1 - y) * width + x) * 4;
                    d[o] = c.r; d[o + 1] = c.g; d[o + 2] = c.b; d[o + 3] = c.a;
                }
            return d;
        }
        public byte[] EncodeToPNG()
        {
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(Raw(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality)
        {
            using var ms = new MemoryStream();
            new ImageWriter().WriteJpg(Raw(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        internal Sprite() { texture = new Texture2D(); rect = new Rect(0, 0, texture.width, texture.height); }
        /// <summary>
        /// The pivot is dropped, while Unity's Sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class Material : Object
    {
        internal Material() { }
    }

    public class Camera : Behaviour
    {
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        const float FieldOfView = 60;

        // The camera tagged MainCamera (or, failing that, named "Main Camera"), active and enabled.
        public static Camera main
        {
            get
            {
                Camera named = null;
                foreach (Behaviour b in Engine.behaviours)
                    if (b is Camera c && c.isActiveAndEnabled && !c.destroyed)
                    {
                        if (c.gameObject.tag == "MainCamera") return c;
                        // Unity itself checks only the MainCamera tag.
                        if (named == null && c.gameObject.name == "Main Camera") named = c;
                    }
                return named;
            }
        }

        /// <summary>
        /// Draws nothing, unlike Unity's Render, which draws the camera's view into its target.
        /// </summary>
        public void Render() { }

        // A simple pinhole projection of the camera's view onto the screen.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            // The field of view is fixed at 60 degrees, Unity's default, rather than read from the
            // camera.
            float f = Screen.height / 2f / (float)Math.Tan(FieldOfView * Mathf.Deg2Rad / 2);
            if (Math.Abs(p.z) < 1e-5f) return new Vector3(Screen.width / 2f, Screen.height / 2f, p.z);
            return new Vector3(Screen.width / 2f + p.x * f / p.z, Screen.height / 2f + p.y * f / p.z, p.z);
        }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public class WebCamTexture : Texture
    {
        /// <summary>
        /// A fixed pair of devices, where Unity lists the machine's cameras; the constructor below
        /// also ignores deviceName.
        /// </summary>
        public static WebCamDevice[] devices => new[]
        {
            new WebCamDevice { name = "Back Camera", isFrontFacing = false },
            new WebCamDevice { name = "Front Camera", isFrontFacing = true },
        };
        public bool isPlaying { get; private set; }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight)
        {
            width = requestedWidth; height = requestedHeight;
        }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public Color[] GetPixels() => new Texture2D(width, height).GetPixels();
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
    }
    public class MeshFilter : Component
    {
        Mesh m;
        public Mesh mesh { get => m ??= new Mesh(); set => m = value; }
    }
}
