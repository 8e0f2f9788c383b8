/*
 * Immutable pair of integer coordinates that can build a text key from both values.
 */
using System;

namespace Common.Delaunay
{
    internal struct THexaPosition
    {
        internal readonly Int32 X;
        internal readonly Int32 Y;

        internal THexaPosition(Int32 positionX, Int32 positionY)
        {
            X = positionX;
            Y = positionY;
        }

        internal String CalculateHash()
        {
            // The underscore keeps pairs apart: (1,23) gives "1_23" and (12,3) gives "12_3".
            return X + "_" + Y;
        }
    }
}
