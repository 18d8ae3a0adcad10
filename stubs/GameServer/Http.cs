// Stands in for the game server's HTTP side (no real server code is available): head-image upload and the pictures
// the server hands out; a picture with no file is a blank PNG made here.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
    /// <summary>
    /// Serves requests from an HttpListener on a background thread, handing each one to the thread
    /// pool. A POST to the upload path is parsed as multipart form data and stored in memory under
    /// a numbered path. That path becomes the user's icon awaiting review. A GET returns a stored
    /// upload, or a generated 16×16 PNG for a path in the listed set, and gives 404 for anything
    /// else. Uploads and users are read under gate, and the listed set is read under its own lock.
    /// </summary>
    readonly HashSet<string> listed = new HashSet<string>();
    readonly Dictionary<string, byte[]> uploads = new Dictionary<string, byte[]>();
    HttpListener http;
    int uploadCount;

    void StartHttp(int port)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        HttpPort = port;
        http = new HttpListener();
        http.Prefixes.Add(HttpBase + "/");
        http.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    var context = http.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => ServeHttp(context));
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
    }

    void StopHttp()
    {
        try { http?.Close(); }
        catch (Exception) { }
    }

    void ServeHttp(HttpListenerContext context)
    {
        var request = context.Request;
        var response = context.Response;
        string path = request.Url.AbsolutePath;
        byte[] body;
        try
        {
            if (request.HttpMethod == "POST" && path == "/kl/app/upload")
            {
                var input = new MemoryStream();
                request.InputStream.CopyTo(input);
                response.ContentType = "application/json; charset=utf-8";
                body = Encoding.UTF8.GetBytes(Upload(request.ContentType ?? "", input.ToArray()).ToString(Formatting.None));
            }
            else if (request.HttpMethod == "GET" && Picture(path, out body))
            {
                response.ContentType = path.EndsWith(".jpg") || path.EndsWith(".jpeg") ? "image/jpeg" : "image/png";
            }
            else
            {
                response.StatusCode = 404;
                body = Encoding.UTF8.GetBytes("not found");
            }
            if (Verbose) Log("http " + request.HttpMethod + " " + path + " " + response.StatusCode);
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
        catch (Exception e) { Log("http " + path + ": " + e.Message); }
        response.Close();
    }

    bool Picture(string path, out byte[] body)
    {
        lock (gate)
        {
            if (uploads.TryGetValue(path, out body)) return true;
            lock (listed) if (!listed.Contains(path)) return false;
        }
        body = BlankPng;
        return true;
    }

    JObject Upload(string contentType, byte[] content)
    {
        var parts = Multipart(contentType, content);
        lock (gate)
        {
            if (!parts.TryGetValue("file", out var file) || file.Data.Length == 0) return UploadFail("没有上传文件");
            if (!parts.TryGetValue("userId", out var id) || !users.TryGetValue(Encoding.UTF8.GetString(id.Data), out var u)) return UploadFail("用户不存在");
            string ext = Path.GetExtension(file.FileName ?? "").ToLowerInvariant();
            string path = "/upload/" + u.Id + "_" + (++uploadCount) + (ext == "" ? ".jpg" : ext);
            uploads[path] = file.Data;
            u.AuditIcon = path;
            u.IconState = 1;
            Log("head image of " + u.Id + " uploaded: " + path + " (" + file.Data.Length + " bytes)");
            Later(ReviewSeconds, () => IconReview(u, path));
            return new JObject { ["success"] = true, ["code"] = 200, ["message"] = "上传成功", ["result"] = new JObject { ["url"] = Url(path) } };
        }
    }

    static JObject UploadFail(string message) => new JObject { ["success"] = false, ["code"] = 400, ["message"] = message };

    class Part { public string FileName; public byte[] Data; }

    // multipart/form-data, read through Latin-1 so that every byte maps to one char and back.
    static Dictionary<string, Part> Multipart(string contentType, byte[] content)
    {
        var parts = new Dictionary<string, Part>();
        var boundary = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?");
        if (!boundary.Success) return parts;
        string text = Encoding.Latin1.GetString(content);
        foreach (string chunk in text.Split("--" + boundary.Groups[1].Value))
        {
            int split = chunk.IndexOf("\r\n\r\n");
            if (split < 0) continue;
            string headers = chunk.Substring(0, split);
            var name = Regex.Match(headers, ";\\s*name=\"?([^\";\r\n]*)\"?");
            if (!name.Success) continue;
            var file = Regex.Match(headers, ";\\s*filename=\"?([^\";\r\n]*)\"?");
            string value = chunk.Substring(split + 4);
            if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
            parts[name.Groups[1].Value] = new Part { FileName = file.Success ? file.Groups[1].Value : null, Data = Encoding.Latin1.GetBytes(value) };
        }
        return parts;
    }

    static readonly byte[] BlankPng = MakePng(16, 16);

    static byte[] MakePng(int width, int height)
    {
        var raw = new byte[height * (1 + width * 4)];
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width * 4; x++) raw[y * (1 + width * 4) + 1 + x] = x % 4 == 3 ? (byte)255 : (byte)224;
        var packed = new MemoryStream();
        using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        var header = new byte[13];
        BigEndian(header, 0, width);
        BigEndian(header, 4, height);
        header[8] = 8;
        header[9] = 6;
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", packed.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void BigEndian(byte[] b, int at, int v)
    {
        b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
    }

    static void Chunk(Stream png, string type, byte[] content)
    {
        var b = new byte[12 + content.Length];
        BigEndian(b, 0, content.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
        content.CopyTo(b, 8);
        uint crc = 0xFFFFFFFF;
        for (int i = 4; i < 8 + content.Length; i++)
        {
            crc ^= b[i];
            for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
        }
        BigEndian(b, 8 + content.Length, (int)~crc);
        png.Write(b, 0, b.Length);
    }
}
