/*
 * Single-precision 2D vector value type with arithmetic, norms, rotation, an implicit conversion
 * to TVector2D and a text form "X:Y". Methods build and return new vectors and leave the receiver
 * unchanged, except FromString, which overwrites X and Y in place. Text always uses the invariant
 * culture, so ToString output can be read back by FromString. IsVectorAsString lets callers check
 * text first, because FromString and the string constructor throw on malformed input.
 */
using System;
using System.Globalization;

namespace Common.Geom
{
    public struct TVector2D_F
    {
        public float X;
        public float Y;

        public TVector2D_F(float x, float y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Angle is in radians and yields a unit vector, e.g. an angle of π/2 gives about (0, 1).
        /// </summary>
        public TVector2D_F(float angle)
        {
            X = Convert.ToSingle(Math.Cos(angle));
            Y = Convert.ToSingle(Math.Sin(angle));
        }

        /// <summary>
        /// Both fields must be assigned before FromString can be called inside a struct
        /// constructor. Text without a colon or with non-numeric parts throws.
        /// </summary>
        public TVector2D_F(string str)
        {
            X = 0;
            Y = 0;
            FromString(str);
        }

        public static TVector2D_F Zero{
            get { return new TVector2D_F(0f, 0f); }            
        }

        public static implicit operator TVector2D(TVector2D_F v)
        {
            return new TVector2D(v.X, v.Y);
        }

        public float Angle()
        {
            // Result lies in [-π, π] radians. The zero vector gives 0.
            var beta = Convert.ToSingle(Math.Atan2(Y, X));           
            return beta;
        }

        public override string ToString()
        {
            // For example, (1.5, -2) becomes "1.5:-2" under any locale.
            return X.ToString(CultureInfo.InvariantCulture) + ":" + Y.ToString(CultureInfo.InvariantCulture);
        }

        public static bool IsVectorAsString(string str)
        {
            // The shortest valid text, such as "1:2", has three characters. Text with more than
            // one colon fails the part count.
            if (str != null && str.Length > 2)
            {
                var strings = str.Split(':');
                if (strings.Length == 2)
                {
                    float tempValue;
                    return
                        float.TryParse(strings[0], NumberStyles.Any, CultureInfo.InvariantCulture, out tempValue) &&
                        float.TryParse(strings[1], NumberStyles.Any, CultureInfo.InvariantCulture, out tempValue);
                }
            }
            return false;
        }

        public void FromString(string str)
        {
            var strings = str.Split(':');
            X = Convert.ToSingle(strings[0], CultureInfo.InvariantCulture);
            Y = Convert.ToSingle(strings[1], CultureInfo.InvariantCulture);
        }

        public TVector2D_F Add(TVector2D_F vector2D)
        {
            // Copying the struct into p keeps this instance unchanged.
            var p = this;
            p.X = p.X + vector2D.X;
            p.Y = p.Y + vector2D.Y;
            return p;
        }

        public TVector2D_F Remove(TVector2D_F vector2D)
        {
            var p = this;
            p.X = p.X - vector2D.X;
            p.Y = p.Y - vector2D.Y;
            return p;
        }

        public TVector2D_F Multiply(float d)
        {
            var p = new TVector2D_F(d * X, d * Y);
            return p;
        }

        /// <summary>
        /// Dot product, e.g. (1,2)·(3,4) = 3 + 8 = 11.
        /// </summary>
        public float Multiply(TVector2D_F v)
        {
            var scalar = X * v.X + Y * v.Y;
            return scalar;
        }

        public TVector2D_F Inverse()
        {
            var p = new TVector2D_F(-X, -Y);
            return p;
        }

        /// <summary>
        /// Mirrors across the X axis, which negates the angle.
        /// </summary>
        public TVector2D_F InverseAngle()
        {
            var p = new TVector2D_F(X, (-Y));
            return p;
        }

        public bool IsEqual(TVector2D_F p)
        {
            return p.X == X && p.Y == Y;
        }

        public bool IsClose(TVector2D_F p, float epsilon)
        {
            // Comparing squared values avoids a square root. For example, (0,0) against (3,4) with
            // epsilon 5 gives 25 <= 25, which is true.
            return Remove(p).NormeSquared() <= epsilon * epsilon;
        }

        public float Norme()
        {
            var r = Convert.ToSingle(Math.Sqrt(X * X + Y * Y));
            return r;
        }

        /// <summary>
        /// Returns the larger absolute component, e.g. (-3, 2) gives 3.
        /// </summary>
        public float Norme1()
        {
            var x = X;
            if (x < 0)
            {
                x = -X;
            }
            var y = Y;
            if (y < 0)
            {
                y = -Y;
            }
            if (x > y)
            {
                return x;
            }
            return y;
        }

        public float NormeSquared()
        {
            return X * X + Y * Y;
        }

        public bool IsNorme()
        {
            var n = NormeSquared();
            // Squared length within ±0.0001 of 1 counts as unit length.
            return n > 0.9999 && n < 1.0001;
        }

        public bool IsZero()
        {
            return X == 0 && Y == 0;
        }

        public TVector2D_F Normalize()
        {
            // A zero vector makes r zero and yields NaN components. NormalizeOrSetToDefault covers
            // that case.
            var r = Norme();
            var p = new TVector2D_F(X / r, Y / r);
            return p;
        }

        public TVector2D_F Rotate90()
        {
            return new TVector2D_F((-Y), X);
        }

        public TVector2D_F NormalizeOrSetToDefault()
        {
            var r = Norme();
            if (r > 0)
            {
                var p = new TVector2D_F(X / r, Y / r);
                return p;
            }
            // A zero-length vector falls back to the unit X axis.
            return new TVector2D_F(1, 0);
        }

        public TVector2D_F Scale(TVector2D_F scale)
        {
            var p = this;
            p.X = p.X * scale.X;
            p.Y = p.Y * scale.Y;
            return p;
        }

        public TVector2D_F Absolute()
        {
            return new TVector2D_F(Math.Abs(X), Math.Abs(Y));
        }

        public string ToDisplayableString()
        {
            // Two fixed decimals, e.g. (1.234, 5) gives "1.23:5.00".
            return X.ToString("F2", CultureInfo.InvariantCulture) + ":" + Y.ToString("F2", CultureInfo.InvariantCulture);
        }

        public static TVector2D_F RandomUnitary()
        {
            // Scales the random value by 2π to form an angle, then the angle constructor makes it
            // a unit vector.
            return new TVector2D_F(Convert.ToSingle((double) TSuper.RandomDoubleBetweenZeroAndOne()*Math.PI*2));
        }
    }
}
