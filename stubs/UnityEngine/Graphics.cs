// Stands in for the Unity engine: textures, materials and meshes (pixels are kept, nothing is drawn).
using System;

namespace UnityEngine
{
    /// <summary>How a texture is sampled.</summary>
    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    /// <summary>An image of some size.</summary>
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    /// <summary>A texture whose pixels are kept in memory.</summary>
    public class Texture2D : Texture
    {
        private Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        private void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                m_Pixels[y * width + x] = color;
            }
        }

        public Color GetPixel(int x, int y)
        {
            // Coordinates out of range are clamped here whatever the wrap mode; Unity clamps or
            // repeats them by wrap mode.
            x = Math.Clamp(x, 0, width - 1);
            y = Math.Clamp(y, 0, height - 1);
            return m_Pixels[y * width + x];
        }

        public void Apply()
        {
        }

        /// <summary>
        /// Both arguments are ignored, so the pixels stay readable, whereas in Unity
        /// makeNoLongerReadable true frees the memory copy and later pixel reads fail.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        public void Compress(bool highQuality)
        {
        }

        /// <summary>Reads a PNG or JPEG image: the texture takes its size (pixels are not decoded).</summary>
        public bool LoadImage(byte[] data)
        {
            int w;
            int h;
            if (!ReadImageSize(data, out w, out h))
            {
                Resize(8, 8);
                return false;
            }
            Resize(w, h);
            return true;
        }

        /// <summary>Copies from the active render target; nothing is ever drawn there, so the pixels become clear.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, Color.clear);
                }
            }
        }

        private static bool ReadImageSize(byte[] data, out int w, out int h)
        {
            w = 0;
            h = 0;
            if (data == null)
            {
                return false;
            }
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (data[i + 5] << 8) | data[i + 6];
                        w = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }

    /// <summary>A render target of a fixed size.</summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            // Depth is ignored; in Unity it sets the depth buffer's bits.
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>A shader, known by name.</summary>
    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Any name gives a new shader here, whereas Unity returns null for a shader it cannot
            // find.
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    /// <summary>A texture and a colour to draw with.</summary>
    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public Color color = Color.white;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            color = source.color;
        }
    }

    /// <summary>Triangles to draw.</summary>
    public class Mesh : Object
    {
        public Vector3[] vertices;
        public Vector2[] uv;
        public int[] triangles;

        public void RecalculateNormals()
        {
        }
    }
}
