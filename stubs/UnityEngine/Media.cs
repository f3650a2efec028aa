// Stand-in for Unity's textures, audio, legacy animation, particles, WWW and the Android bridge.
// Nothing is drawn or heard: audio and native calls are recorded and printed; a texture keeps its
// size and pixels, and encodes them as a plain PPM image in place of a JPEG.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's media classes without drawing or playing anything. Audio, requests and
    /// native calls are recorded in static lists so that tests can read them back.
    /// </summary>
    public enum TextureFormat { RGBA32 }
    public enum WrapMode { Default, Once, Loop, PingPong, ClampForever }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] m_pixels;

        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        void Resize(int w, int h) { width = w; height = h; m_pixels = Enumerable.Repeat(Color.white, w * h).ToArray(); }

        public void SetPixel(int x, int y, Color color) { m_pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y) { return m_pixels[y * width + x]; }
        public void Apply() { }

        public byte[] EncodeToJPG()
        {
            // Writes a binary PPM instead of a JPEG: a P6 header, then one RGB byte triple per
            // pixel.
            List<byte> bytes = new List<byte>(Encoding.ASCII.GetBytes("P6\n" + width + " " + height + "\n255\n"));
            foreach (Color c in m_pixels) bytes.AddRange(new[] { (byte)(c.r * 255), (byte)(c.g * 255), (byte)(c.b * 255) });
            return bytes.ToArray();
        }

        /// <summary>Reads the PPM that EncodeToJPG writes; of a PNG only the size is read.</summary>
        public bool LoadImage(byte[] data)
        {
            // Unlike Unity, a PNG's pixels are not decoded. Only the IHDR width and height at
            // bytes 16 and 20 are read, and every pixel stays white.
            if (data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                Resize(ReadInt(data, 16), ReadInt(data, 20));
                return true;
            }
            string[] head = Encoding.ASCII.GetString(data, 0, Math.Min(data.Length, 32)).Split('\n');
            if (head.Length < 4 || head[0] != "P6") return false;
            string[] size = head[1].Split(' ');
            Resize(int.Parse(size[0]), int.Parse(size[1]));
            int at = head[0].Length + head[1].Length + head[2].Length + 3;
            for (int i = 0; i < m_pixels.Length && at + 2 < data.Length; i++, at += 3)
                m_pixels[i] = new Color(data[at] / 255f, data[at + 1] / 255f, data[at + 2] / 255f);
            return true;
        }

        static int ReadInt(byte[] d, int at) { return d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3]; }
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public static readonly List<string> played = new List<string>();
        public AudioClip clip;
        public bool loop, mute;
        public bool isPlaying { get; private set; }

        static void Record(string what) { played.Add(what); Console.WriteLine("[audio] " + what); }
        public void Play() { isPlaying = true; if (!mute && clip != null) Record("play " + clip.name + (loop ? " (loop)" : "")); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip shot) { if (!mute && shot != null) Record("play " + shot.name); }
    }

    public sealed class AnimationClip : Object
    {
        public void SampleAnimation(GameObject go, float time) { }
    }

    /// <summary>Legacy animation: a clip plays for one second; PingPong and Loop play until stopped.</summary>
    public sealed class Animation : Behaviour
    {
        public AnimationClip clip = new AnimationClip();
        public WrapMode wrapMode;
        float m_playUntil = -1f;

        public bool isPlaying { get { return wrapMode == WrapMode.PingPong || wrapMode == WrapMode.Loop ? m_playUntil >= 0f : Time.time < m_playUntil; } }
        public bool Play() { m_playUntil = Time.time + 1f; return true; }
        public void Stop() { m_playUntil = -1f; }
    }

    public sealed class ParticleSystem : Component
    {
        public float startSize = 1f;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public sealed class ParticleSystemRenderer : Component
    {
        public float lengthScale = 1f, velocityScale;
    }

    public sealed class GUITexture : Behaviour
    {
        public Texture texture;
        public Color color = Color.gray;
    }

    /// <summary>Reads file:// addresses and local paths at once; other addresses fail.</summary>
    public sealed class WWW
    {
        public static readonly List<string> requested = new List<string>();
        public readonly string url;
        public readonly byte[] bytes;
        public readonly string error;

        public WWW(string url)
        {
            this.url = url;
            requested.Add(url);
            string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
            // The file is read at once in the constructor, so isDone is always true, and an http
            // address only sets error. Unity fetches such addresses over time.
            if (File.Exists(path)) bytes = File.ReadAllBytes(path); else error = "cannot reach " + url;
        }

        public bool isDone { get { return true; } }
        public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }
        public void LoadImageIntoTexture(Texture2D texture) { if (bytes != null) texture.LoadImage(bytes); }
    }

    /// <summary>Native Android calls are recorded and printed. A call whose last two string
    /// arguments name a live object and one of its methods answers it there, as a native dialog
    /// does through UnitySendMessage.</summary>
    public class AndroidJavaObject
    {
        public static readonly List<string> calls = new List<string>();
        protected readonly string m_className;

        public AndroidJavaObject(string className) { m_className = className; }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return (FieldType)(object)new AndroidJavaObject(m_className + "." + fieldName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            string call = m_className + "." + methodName + "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject ? ((AndroidJavaObject)a).m_className : a)) + ")";
            calls.Add(call);
            Console.WriteLine("[android] " + call);
            if (args.Length < 2 || !(args[args.Length - 2] is string) || !(args[args.Length - 1] is string)) return;
            string receiver = (string)args[args.Length - 2], method = (string)args[args.Length - 1];
            // No native code runs. Instead, half a second later the named object gets the message
            // with "OK" as its argument.
            Engine.Later(() => { GameObject go = GameObject.Find(receiver); if (go != null) go.SendMessage(method, "OK"); }, 0.5f);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
