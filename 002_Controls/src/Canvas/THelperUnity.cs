using Client.Bitmap;
using Common.Geom;
using UnityEngine;

namespace Canvas
{
    /// <summary>
    /// Creates the engine's textures and materials and converts the game's colours to the engine's.
    /// </summary>
    public static class THelperUnity
    {
        /// <summary>
        /// A texture of that size, clear, sampled with filtering.
        /// </summary>
        public static Texture2D CreateTexture(int width, int height)
        {
            return new Texture2D(width, height);
        }

        /// <summary>
        /// A texture of that size whose pixels are drawn as squares, without blending neighbours.
        /// </summary>
        public static Texture2D CreateTextureNoFiltering(int width, int height)
        {
            Texture2D texture = new Texture2D(width, height);
            texture.filterMode = FilterMode.Point;
            return texture;
        }

        /// <summary>
        /// A material with the shader of its layer, showing the texture (or none) at that opacity.
        /// </summary>
        public static Material CreateMaterial(Texture texture, float opacity, EShaderType shaderType)
        {
            Material material = new Material(Shader.Find("Custom/" + shaderType));
            material.mainTexture = texture;
            material.color = new Color(1, 1, 1, opacity);
            return material;
        }

        public static Color ConvertColor(TColor color)
        {
            return new Color(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
        }

        /// <summary>
        /// Converts a colour packed as 0xAARRGGBB.
        /// </summary>
        public static Color UIntToColor(uint color)
        {
            return ConvertColor(THelperColor.UIntToColor(color));
        }
    }
}
