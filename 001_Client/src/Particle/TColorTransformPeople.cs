/*
 * Recolors pixels whose color is close to ColorToChange in HSB space so that they follow a faction
 * color. A pixel matches when its hue lies within HueDistance degrees, and also within the
 * saturation and brightness distances when those are nonzero. A matching pixel's hue is rotated by
 * the hue difference between the faction color and ColorToChange, and its saturation and
 * brightness are shifted and clamped. A pure black faction color turns matches gray instead. The
 * HSB values of ColorToChange and of the last faction color are cached between pixels and
 * recomputed only when those colors change.
 */
using System;
using Common;
using Common.Base;
using Common.Geom;
using Common.ODX;
using Client;
using Client.Bitmap;
using Client.ColorLib;

namespace Client.Particle
{
    [ODXDoc(Name = "Faction Color", Tip = "Transform source image by applying faction color to source color range.")]
    public class TColorTransformPeople : TColorTransform
    {
        #region Attributes

        [ODXConstraintIsColor(Tip = "Color to change to faction's color.")]
        [ODXAttribute]
        public TColor ColorToChange;

        [ODXAttribute]
        [ODXConstraintIsDoubleBorne(Tip = "Hue Distance in degrees from Source color (HSB model).", Min = 0, Max = 180)]
        public double HueDistance;

        [ODXConstraintIsDoubleBorne(Tip = "Saturation Distance from Source color (HSB model), or zero.", Min = 0.0, Max = 1.0)]
        [ODXAttribute]
        public double SaturationDistance;

        [ODXAttribute]
        [ODXConstraintIsDoubleBorne(Tip = "Brightness Distance from Source color (HSB model), or zero.", Min = 0.0, Max = 1.0)]
        public double BrightnessDistance;

        [ODXConstraintIsDoubleBorne(Tip = "Saturation Value to add.", Min = -1.0, Max = 1.0)]
        [ODXAttribute]
        public double SaturationToAdd;

        [ODXAttribute]
        [ODXConstraintIsDoubleBorne(Tip = "Brightness Value to add.", Min = -1.0, Max = 1.0)]
        public double BrightnessToAdd;

        private TString m_Key;

        /// <summary>
        /// Seeded with opaque black by the constructor so that the first comparisons have a
        /// matching HSB value.
        /// </summary>
        private TColor m_LastPeopleColor;
        private HSB m_LastPeopleColorHSB;
        private TColor m_LastColorToChange;
        private HSB m_LastColorToChangeHSB;

        #endregion Attributes

        #region Constructor

        public TColorTransformPeople()
        {
            m_LastPeopleColor = TColor.FromArgb(255, 0, 0, 0);
            m_LastPeopleColorHSB = THelperColorLib.RGBtoHSB(m_LastPeopleColor.R, m_LastPeopleColor.G, m_LastPeopleColor.B);
            m_LastColorToChange = new TColor(255, 0, 0, 0);
            m_LastColorToChangeHSB = THelperColorLib.RGBtoHSB(m_LastColorToChange.R, m_LastColorToChange.G, m_LastColorToChange.B);
        }

        #endregion Constructor

        #region Methods

        public override TString UniqueContentKey()
        {
            if (m_Key == null)
            {
                m_Key = "People_" + ColorToChange.ToString() + "_" + HueDistance.ToString() + "_" + SaturationDistance.ToString() + "_" + BrightnessDistance.ToString() + "_" + SaturationToAdd.ToString() + "_" + BrightnessToAdd.ToString();
            }
            return m_Key;
        }
        public TColor TransformPixel(int x, int y, TColor sourceColor, TColor peopleColor)
        {
            // Fully transparent pixels are returned unchanged, with no HSB work.
            if (sourceColor.A == 0)
            {
                return sourceColor;
            }
            // Recomputes the cached HSB only when the color differs, so a run over one bitmap with
            // one faction color converts each reference color once.
            if (m_LastColorToChange.IsEqual(ColorToChange) == false)
            {
                m_LastColorToChange = ColorToChange;
                m_LastColorToChangeHSB = THelperColorLib.RGBtoHSB(m_LastColorToChange.R, m_LastColorToChange.G, m_LastColorToChange.B);
            }
            if (m_LastPeopleColor.Equals(peopleColor) == false)
            {
                m_LastPeopleColor = peopleColor;
                m_LastPeopleColorHSB = THelperColorLib.RGBtoHSB(peopleColor.R, peopleColor.G, peopleColor.B);
            }
            HSB hsbKarma = THelperColorLib.RGBtoHSB(sourceColor.R, sourceColor.G, sourceColor.B);
            // Try the colorToFind against the karma pixel.
            double hueDistance = Math.Abs(m_LastColorToChangeHSB.Hue - hsbKarma.Hue);
            // Hue is circular: hues 350 and 10 differ by 340, which is folded here to 20.
            if (hueDistance > 180)
            {
                hueDistance = 360 - hueDistance;
            }
            double saturationDistance = Math.Abs(m_LastColorToChangeHSB.Saturation - hsbKarma.Saturation);
            double brightnessDistance = Math.Abs(m_LastColorToChangeHSB.Brightness - hsbKarma.Brightness);
            // The comparison is strict, so a HueDistance of 0 matches no pixel.
            if (hueDistance < HueDistance)
            {
                // A zero SaturationDistance disables the saturation test; the brightness test
                // below works the same way.
                if ((SaturationDistance == 0) || (saturationDistance < SaturationDistance))
                {
                    if ((BrightnessDistance == 0) || (brightnessDistance < BrightnessDistance))
                    {
                        // We found the right color.
                        // 0 (Red) / 60 (Yellow) / 120 (Green) / 180 (Cyan) / 240 (Blue) / 300 (Magenta)
                        if ((m_LastPeopleColor.R == 0) && (m_LastPeopleColor.G == 0) && (m_LastPeopleColor.B == 0))
                        {
                            // black color -> gray
                            byte gray = (byte)(Math.Max(0.0, Math.Min(1.0, hsbKarma.Brightness + BrightnessToAdd)) * 255.0);
                            // The gray pixel is always opaque, whereas the hue branch keeps the
                            // source alpha. Example: brightness 0.6 with BrightnessToAdd 0.2 gives
                            // 0.8, so gray is 204.
                            return TColor.FromArgb(255, gray, gray, gray);
                        }
                        else
                        {
                            // Example: ColorToChange red (hue 0) and a blue faction color (hue
                            // 240) give a difference of 240, so a pixel of hue 10 becomes 250.
                            double hueDiff = m_LastPeopleColorHSB.Hue - m_LastColorToChangeHSB.Hue;
                            double newHue = hsbKarma.Hue + hueDiff;
                            // Brings the shifted hue back into range. Example: 10 + 350 = 360 is
                            // kept, while 20 + 350 = 370 becomes 10.
                            while (newHue > 360)
                            {
                                newHue -= 360;
                            }
                            while (newHue < 0)
                            {
                                newHue += 360;
                            }

                            hsbKarma.Hue = newHue;
                            // Brightness and saturation are clamped to 0..1 after adding, so
                            // HSBtoRGB gives channels within 0..255.
                            hsbKarma.Brightness = Math.Max(0.0, Math.Min(1.0, hsbKarma.Brightness + BrightnessToAdd));
                            hsbKarma.Saturation = Math.Max(0.0, Math.Min(1.0, hsbKarma.Saturation + SaturationToAdd));
                            RGB newColorRGB = THelperColorLib.HSBtoRGB(hsbKarma);
                            // The casts truncate the channel values, and the source alpha is kept.
                            TColor newColor = TColor.FromArgb(sourceColor.A, (byte)newColorRGB.Red, (byte)newColorRGB.Green, (byte)newColorRGB.Blue);
                            return newColor;
                        }
                    }
                }
            }
            return sourceColor;
        }
        protected override void DoTransform(TBitmapCommon bitmapCommon, TBitmapCommon bitmapCommonSource, TColor peopleColor)
        {
            // Iterates over the target's size and reads the source at the same position, so the
            // source must be at least as large as the target.
            for (int x = 0; x < bitmapCommon.Width; ++x)
            {
                for (int y = 0; y < bitmapCommon.Height; ++y)
                {
                    TColor colorToSet = TransformPixel(x, y, bitmapCommonSource.GetPixel(x, y), peopleColor);
                    bitmapCommon.SetPixel(x, y, colorToSet);
                }
            }
        }
        #endregion Methods
    }
}
