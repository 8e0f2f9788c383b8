namespace Client.Bitmap
{
    /// <summary>
    /// Rectangle in pixels given by its top-left corner and its size.
    /// </summary>
    public struct TRect
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;

        public TRect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}
