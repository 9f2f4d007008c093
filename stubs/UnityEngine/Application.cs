// Stand-in for Unity (the host engine): application, logging, saved preferences, resources, web requests and audio.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isMobilePlatform { get { return Host.Mobile; } }
        public static int loadedLevel { get { return Engine.level; } }
        public static string loadedLevelName { get { return Engine.levelName; } }
        public static void LoadLevel(string name) { Engine.pendingLevel = name; }
        public static void LoadLevel(int index) { Engine.pendingLevel = Engine.scenes[index].Key; }
        /// <summary>
        /// Only the address is written to Host.Output here. Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Host.Output?.Invoke("Open URL: " + url); }
        /// <summary>
        /// This stub only raises Host.QuitRequested and writes a line, so nothing stops. Unity
        /// shuts down the running player.
        /// </summary>
        public static void Quit() { Host.QuitRequested = true; Host.Output?.Invoke("Quit"); }

        // no renderer: a white picture of the screen's size; a relative path is under the data folder
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.Combine(Host.DataFolder, filename);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            int w = Math.Max(1, Screen.width), h = Math.Max(1, Screen.height);
            byte[] raw = new byte[(w * 3 + 1) * h];
            Array.Fill(raw, (byte)255);
            for (int y = 0; y < h; y++) raw[y * (w * 3 + 1)] = 0;
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            byte[] head = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(head, w);
            BinaryPrimitives.WriteInt32BigEndian(head.AsSpan(4), h);
            head[8] = 8;
            head[9] = 2;
            using (FileStream f = File.Create(path))
            {
                f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                Chunk(f, "IHDR", head);
                Chunk(f, "IDAT", z.ToArray());
                Chunk(f, "IEND", new byte[0]);
            }
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] b = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
            data.CopyTo(b, 8);
            uint c = 0xFFFFFFFF;
            for (int i = 4; i < b.Length - 4; i++)
            {
                c ^= b[i];
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            BinaryPrimitives.WriteUInt32BigEndian(b.AsSpan(b.Length - 4), ~c);
            s.Write(b, 0, b.Length);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Output?.Invoke(message == null ? "Null" : message.ToString()); }
        /// <summary>
        /// A warning goes out exactly like a plain Log line here, without the warning mark Unity
        /// gives it.
        /// </summary>
        public static void LogWarning(object message) { Log(message); }
    }

    // kept in <data folder>/prefs.txt, written by Save; values are tagged i: (int) or s: (string)
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string file;

        static Dictionary<string, string> Data
        {
            get
            {
                string f = Path.Combine(Host.DataFolder, "prefs.txt");
                if (data == null || f != file)
                {
                    file = f;
                    data = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : new Dictionary<string, string>();
                }
                return data;
            }
        }
        internal static void Forget() { data = null; }

        static string Get(string key, string tag) { string v; return Data.TryGetValue(key, out v) && v.StartsWith(tag) ? v.Substring(2) : null; }
        static void Set(string key, string value) { Data[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, "i:"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, "s:") ?? defaultValue; }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }
        public static void DeleteKey(string key) { Data.Remove(key); }
        public static void Save()
        {
            string json = JsonSerializer.Serialize(Data);
            Directory.CreateDirectory(Host.DataFolder);
            File.WriteAllText(file, json);
        }
    }

    public static class Resources
    {
        // a picture <path>.png under Assets/Resources of the data folder (where the icon tool writes) or of the working folder
        public static Object Load(string path)
        {
            foreach (string root in new[] { Host.DataFolder, Directory.GetCurrentDirectory() })
            {
                string f = Path.Combine(root, "Assets", "Resources", path + ".png");
                if (!File.Exists(f)) continue;
                // A found picture gives an empty 0 by 0 texture named after the path, with none of
                // the file's pixels. Unity's Resources.Load returns the asset's real contents.
                return new Texture2D(0, 0) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    // a real HTTP POST in the background; a coroutine that yields it waits until isDone
    public sealed class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool done;
        string err;

        public WWW(string url, WWWForm form)
        {
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage r = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e)
                {
                    err = e.Message;
                }
                done = true;
            });
        }
        public bool isDone { get { return done; } }
        public string error { get { return done ? err : null; } }
    }

    public class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public void Play()
        {
            // No sound plays. Only the clip's name is recorded in Host.LastSound, unlike Unity,
            // which plays the clip.
            if (!(clip is null)) Host.LastSound = clip.name;
        }
        /// <summary>
        /// Stop has an empty body here, while Unity halts playback.
        /// </summary>
        public void Stop() { }
    }
}
