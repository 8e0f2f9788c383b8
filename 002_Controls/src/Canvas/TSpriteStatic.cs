/*
 * Holds a static sprite's placement and cannot be changed after construction: the transform
 * converted to float precision, horizontal and vertical mirroring flags, and a depth value.
 */
using Common.Geom;
using Common;

namespace Canvas
{
    public class TSpriteStatic
    {
        public readonly TMatrix2D_F Matrix;
        public readonly bool HorizontalSymetry;
        public readonly bool VerticalSymetry;
        public readonly float Z;
        public TSpriteStatic(TMatrix2D matrix, bool horizontalSymetry, bool verticalSymetry, float z)
        {
            Matrix = (TMatrix2D_F)matrix;
            HorizontalSymetry = horizontalSymetry;
            VerticalSymetry = verticalSymetry;
            Z = z;
        }
    }
}
