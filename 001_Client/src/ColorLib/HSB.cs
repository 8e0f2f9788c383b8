namespace Client.ColorLib
{
    /// <summary>
    /// Colour as hue in degrees (0 to 360), saturation and brightness (0 to 1).
    /// </summary>
    public struct HSB
    {
        public double Hue;
        public double Saturation;
        public double Brightness;

        public HSB(double hue, double saturation, double brightness)
        {
            Hue = hue;
            Saturation = saturation;
            Brightness = brightness;
        }
    }
}
