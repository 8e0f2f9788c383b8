using Common.Geom;

namespace Client.Bitmap
{
    /// <summary>
    /// Packs a colour into one uint as 0xAARRGGBB, the pixel format of the pixel buffers, and back.
    /// </summary>
    public static class THelperColor
    {
        public static uint ColorToUInt(TColor color)
        {
            return ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | color.B;
        }

        public static TColor UIntToColor(uint color)
        {
            return TColor.FromArgb((byte)(color >> 24), (byte)(color >> 16), (byte)(color >> 8), (byte)color);
        }
    }
}
