namespace Client.ColorLib
{
    /// <summary>
    /// Colour as red, green and blue, each 0 to 255.
    /// </summary>
    public struct RGB
    {
        public int Red;
        public int Green;
        public int Blue;

        public RGB(int red, int green, int blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }
    }
}
