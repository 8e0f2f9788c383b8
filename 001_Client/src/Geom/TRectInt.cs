namespace Common.Geom
{
    /// <summary>
    /// Rectangle in whole pixels given by its top-left corner and its size.
    /// </summary>
    public struct TRectInt
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public TRectInt(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}
