using System;
using Client.Particle;
using Common.Geom;

namespace Client.Bitmap
{
    /// <summary>
    /// Bitmap the particles and colour transforms draw into. A subclass gives the pixel access and
    /// the drawing is built on it: shapes overwrite pixels, blits mix the source into them. Shapes
    /// and blits are clipped to the bitmap.
    /// </summary>
    public abstract class TBitmapCommon : TSuper
    {
        public abstract int Width { get; }

        public abstract int Height { get; }

        public abstract TColor GetPixel(int x, int y);

        public abstract void SetPixel(int x, int y, TColor color);

        /// <summary>
        /// Pushes the pixels to the surface that shows them; a bitmap held in memory has none.
        /// </summary>
        public virtual void Apply()
        {
        }

        /// <summary>
        /// Sets a pixel from a colour packed as 0xAARRGGBB.
        /// </summary>
        public virtual void SetPixel(int x, int y, uint color)
        {
            SetPixel(x, y, THelperColor.UIntToColor(color));
        }

        public virtual byte GetPixelAlpha(int x, int y)
        {
            return GetPixel(x, y).A;
        }

        public virtual void Clear(TColor color)
        {
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    SetPixel(x, y, color);
                }
            }
        }

        /// <summary>
        /// Copies a row-major array of 0xAARRGGBB pixels, then applies them if asked.
        /// </summary>
        public virtual void SetPixels(uint[] pixels, bool apply)
        {
            int width = Width;
            for (int i = 0; i < width * Height; i++)
            {
                SetPixel(i % width, i / width, pixels[i]);
            }
            if (apply)
            {
                Apply();
            }
        }

        public void DrawRectangle(TRect rect, TColor color)
        {
            int x1 = (int)rect.X;
            int y1 = (int)rect.Y;
            int x2 = (int)(rect.X + rect.Width);
            int y2 = (int)(rect.Y + rect.Height);
            for (int x = x1; x <= x2; x++)
            {
                SetPixelIfInside(x, y1, color);
                SetPixelIfInside(x, y2, color);
            }
            for (int y = y1; y <= y2; y++)
            {
                SetPixelIfInside(x1, y, color);
                SetPixelIfInside(x2, y, color);
            }
        }

        /// <summary>
        /// Fills the ellipse inscribed in rect.
        /// </summary>
        public void FillEllipseCentered(TRect rect, TColor color)
        {
            DrawEllipse(rect, color, true);
        }

        /// <summary>
        /// Draws the outline of the ellipse inscribed in rect.
        /// </summary>
        public void DrawEllipseCentered(TRect rect, TColor color)
        {
            DrawEllipse(rect, color, false);
        }

        /// <summary>
        /// Blends srcRect of the image into destRect with the blend mode, fading by
        /// transparencyPercent. The image was already rendered through the rotating matrix, so the
        /// angle is not applied again.
        /// </summary>
        public void DrawImage(TRect srcRect, TRect destRect, float angle, TImage image, double transparencyPercent, TBlendMode blendMode)
        {
            blendMode.Blend(this, destRect, image, srcRect, transparencyPercent);
        }

        public void BlitAlpha(TRect destZone, TImage source, TRect sourceZone, TColor color)
        {
            Blit(destZone, source, sourceZone, color, (s, d) => TColor.FromArgb(s.A + d.A * (255 - s.A) / 255, (s.R * s.A + d.R * (255 - s.A)) / 255, (s.G * s.A + d.G * (255 - s.A)) / 255, (s.B * s.A + d.B * (255 - s.A)) / 255));
        }

        public void BlitAdditive(TRect destZone, TImage source, TRect sourceZone, TColor color)
        {
            Blit(destZone, source, sourceZone, color, (s, d) => TColor.FromArgb(Math.Min(255, d.A + s.A), Math.Min(255, d.R + s.R * s.A / 255), Math.Min(255, d.G + s.G * s.A / 255), Math.Min(255, d.B + s.B * s.A / 255)));
        }

        public void BlitSubtractive(TRect destZone, TImage source, TRect sourceZone, TColor color)
        {
            Blit(destZone, source, sourceZone, color, (s, d) => TColor.FromArgb(d.A, Math.Max(0, d.R - s.R * s.A / 255), Math.Max(0, d.G - s.G * s.A / 255), Math.Max(0, d.B - s.B * s.A / 255)));
        }

        /// <summary>
        /// Keeps the destination only where the source is opaque.
        /// </summary>
        public void BlitMask(TRect destZone, TImage source, TRect sourceZone, TColor color)
        {
            Blit(destZone, source, sourceZone, color, (s, d) => TColor.FromArgb(d.A * s.A / 255, d.R * s.A / 255, d.G * s.A / 255, d.B * s.A / 255));
        }

        public void BlitMultiply(TRect destZone, TImage source, TRect sourceZone, TColor color)
        {
            Blit(destZone, source, sourceZone, color, (s, d) => TColor.FromArgb(d.A * s.A / 255, d.R * s.R / 255, d.G * s.G / 255, d.B * s.B / 255));
        }

        public void BlitNone(TRect destZone, TImage source, TRect sourceZone, TColor color)
        {
            Blit(destZone, source, sourceZone, color, (s, d) => s);
        }

        /// <summary>
        /// Scales sourceZone onto destZone, tints each source pixel by color (white with alpha 127
        /// halves the source alpha) and stores mix(source, destination).
        /// </summary>
        private void Blit(TRect destZone, TImage source, TRect sourceZone, TColor color, Func<TColor, TColor, TColor> mix)
        {
            for (int y = Math.Max(0, (int)destZone.Y); y < Math.Min(Height, (int)(destZone.Y + destZone.Height)); y++)
            {
                int sy = (int)(sourceZone.Y + (y - destZone.Y) * sourceZone.Height / destZone.Height);
                for (int x = Math.Max(0, (int)destZone.X); x < Math.Min(Width, (int)(destZone.X + destZone.Width)); x++)
                {
                    int sx = (int)(sourceZone.X + (x - destZone.X) * sourceZone.Width / destZone.Width);
                    if (sx < source.Width && sy < source.Height)
                    {
                        TColor s = source.GetPixel(sx, sy);
                        s = TColor.FromArgb(s.A * color.A / 255, s.R * color.R / 255, s.G * color.G / 255, s.B * color.B / 255);
                        SetPixel(x, y, mix(s, GetPixel(x, y)));
                    }
                }
            }
        }

        private void DrawEllipse(TRect rect, TColor color, bool isFilled)
        {
            double radiusX = rect.Width / 2;
            double radiusY = rect.Height / 2;
            double centerX = rect.X + radiusX;
            double centerY = rect.Y + radiusY;
            for (int y = (int)Math.Ceiling(centerY - radiusY); y <= (int)Math.Floor(centerY + radiusY); y++)
            {
                double dy = (y - centerY) / radiusY;
                double halfWidth = radiusX * Math.Sqrt(Math.Max(0, 1 - dy * dy));
                int xMin = (int)Math.Round(centerX - halfWidth);
                int xMax = (int)Math.Round(centerX + halfWidth);
                for (int x = xMin; x <= xMax; x++)
                {
                    if (isFilled || x == xMin || x == xMax)
                    {
                        SetPixelIfInside(x, y, color);
                    }
                }
            }
            // The outline also needs a pass by column, or its flat top and bottom would have gaps.
            if (!isFilled)
            {
                for (int x = (int)Math.Ceiling(centerX - radiusX); x <= (int)Math.Floor(centerX + radiusX); x++)
                {
                    double dx = (x - centerX) / radiusX;
                    double halfHeight = radiusY * Math.Sqrt(Math.Max(0, 1 - dx * dx));
                    SetPixelIfInside(x, (int)Math.Round(centerY - halfHeight), color);
                    SetPixelIfInside(x, (int)Math.Round(centerY + halfHeight), color);
                }
            }
        }

        private void SetPixelIfInside(int x, int y, TColor color)
        {
            if (x >= 0 && x < Width && y >= 0 && y < Height)
            {
                SetPixel(x, y, color);
            }
        }
    }
}
