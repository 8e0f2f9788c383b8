// Stands in for the Unity engine: assets read from a Resources folder beside the program, audio (silent).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>The bytes of a data file.</summary>
    public class TextAsset : Object
    {
        public byte[] bytes;

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }
    }

    /// <summary>A sound, known by name (nothing is played here).</summary>
    public class AudioClip : Object
    {
    }

    /// <summary>An animation, known by name.</summary>
    public class AnimationClip : Object
    {
    }

    public enum AudioType
    {
        UNKNOWN,
        MPEG,
        OGGVORBIS,
        WAV
    }

    /// <summary>Plays a clip (silently here).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public float minDistance = 1;
        public float maxDistance = 500;

        public void Play()
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
        }
    }

    /// <summary>The ear of the scene.</summary>
    public static class AudioListener
    {
        public static bool pause;
    }

    /// <summary>
    /// Assets under the "Resources" folder beside the program, named by their path under it without
    /// extension: sound files give AudioClips, any other file a TextAsset.
    /// </summary>
    public static class Resources
    {
        private static readonly string[] m_AudioExtensions = { ".ogg", ".wav", ".mp3" };

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string directory = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            if (Directory.Exists(directory))
            {
                foreach (string file in Directory.GetFiles(directory, Path.GetFileName(path) + ".*"))
                {
                    Object asset = LoadFile(file);
                    if (systemTypeInstance.IsInstanceOfType(asset))
                    {
                        return asset;
                    }
                }
            }
            return null;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> result = new List<Object>();
            string directory = Path.Combine(Root, path);
            if (Directory.Exists(directory))
            {
                foreach (string file in Directory.GetFiles(directory, "*", SearchOption.AllDirectories))
                {
                    Object asset = LoadFile(file);
                    if (systemTypeInstance.IsInstanceOfType(asset))
                    {
                        result.Add(asset);
                    }
                }
            }
            return result.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        private static Object LoadFile(string file)
        {
            Object asset;
            if (Array.IndexOf(m_AudioExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
            {
                asset = new AudioClip();
            }
            else
            {
                asset = new TextAsset { bytes = File.ReadAllBytes(file) };
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }
    }

    /// <summary>A bundle of assets downloaded with WWW.</summary>
    public class AssetBundle : Object
    {
        public Object mainAsset;

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    /// <summary>Which downloads of LoadFromCacheOrDownload were kept, by url and version.</summary>
    public static class Caching
    {
        internal static readonly HashSet<string> m_Cached = new HashSet<string>();

        public static bool IsVersionCached(string url, int version)
        {
            lock (m_Cached)
            {
                return m_Cached.Contains(version + " " + url);
            }
        }
    }
}
