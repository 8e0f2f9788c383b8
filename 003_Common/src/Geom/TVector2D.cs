/*
 * A double-precision 2D vector value with arithmetic, norms and a culture-independent "x:y" text
 * form that IsVectorAsString checks, FromString reads and ToString writes. Each operation returns
 * a new vector except FromString, which overwrites X and Y in place; NaN in both components marks
 * the Null position.
 */
using System;
using System.Globalization;

namespace Common.Geom
{
    /// <summary>
    /// Double-precision twin of TVector2D_F: a point or a direction in the plane.
    /// </summary>
    public struct TVector2D
    {
        public double X;
        public double Y;

        public TVector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Unit vector at angle radians from the X axis, e.g. Math.PI / 2 gives about (0, 1).
        /// </summary>
        public TVector2D(double angle)
        {
            X = Math.Cos(angle);
            Y = Math.Sin(angle);
        }

        public TVector2D(string str)
        {
            // Both fields must be assigned before a struct constructor may call an instance method
            // such as FromString.
            X = 0;
            Y = 0;
            FromString(str);
        }

        public static TVector2D Zero
        {
            get { return new TVector2D(0, 0); }
        }

        /// <summary>
        /// Stands for "no position": both components are NaN, see IsNull.
        /// </summary>
        public static TVector2D Null
        {
            get { return new TVector2D(double.NaN, double.NaN); }
        }

        /// <summary>
        /// Narrowing cast to float: precision beyond float is lost, and a Null vector stays NaN in
        /// both components.
        /// </summary>
        public static implicit operator TVector2D_F(TVector2D v)
        {
            return new TVector2D_F((float)v.X, (float)v.Y);
        }

        public double Angle()
        {
            return Math.Atan2(Y, X);
        }

        public override string ToString()
        {
            // Invariant culture keeps '.' as the decimal point, so FromString reads the text back
            // the same on any machine.
            return X.ToString(CultureInfo.InvariantCulture) + ":" + Y.ToString(CultureInfo.InvariantCulture);
        }

        public static bool IsVectorAsString(string str)
        {
            // Length above 2 rules out strings too short to hold a digit, a colon and a digit,
            // e.g. "1:"; exactly one colon is allowed.
            if (str != null && str.Length > 2)
            {
                var strings = str.Split(':');
                if (strings.Length == 2)
                {
                    double tempValue;
                    return
                        double.TryParse(strings[0], NumberStyles.Any, CultureInfo.InvariantCulture, out tempValue) &&
                        double.TryParse(strings[1], NumberStyles.Any, CultureInfo.InvariantCulture, out tempValue);
                }
            }
            return false;
        }

        public void FromString(string str)
        {
            var strings = str.Split(':');
            // A string with no colon makes strings[1] throw, and non-numeric text makes Convert
            // throw; tokens after a second colon are ignored.
            X = Convert.ToDouble(strings[0], CultureInfo.InvariantCulture);
            Y = Convert.ToDouble(strings[1], CultureInfo.InvariantCulture);
        }

        public TVector2D Add(TVector2D vector2D)
        {
            return new TVector2D(X + vector2D.X, Y + vector2D.Y);
        }

        public TVector2D Remove(TVector2D vector2D)
        {
            return new TVector2D(X - vector2D.X, Y - vector2D.Y);
        }

        public TVector2D Multiply(double d)
        {
            return new TVector2D(d * X, d * Y);
        }

        public double Multiply(TVector2D v)
        {
            return X * v.X + Y * v.Y;
        }

        public TVector2D Inverse()
        {
            return new TVector2D(-X, -Y);
        }

        /// <summary>
        /// Mirrors across the X axis, which negates the angle.
        /// </summary>
        public TVector2D InverseAngle()
        {
            return new TVector2D(X, -Y);
        }

        public bool IsEqual(TVector2D p)
        {
            // Exact comparison; Null never equals itself, since NaN compares unequal.
            return p.X == X && p.Y == Y;
        }

        public bool IsClose(TVector2D p, double epsilon)
        {
            // Compares squared distance with epsilon squared to skip the square root, e.g. (0, 0)
            // and (3, 4) with epsilon 5 give 25 <= 25, so they are close.
            return Remove(p).NormeSquared() <= epsilon * epsilon;
        }

        /// <summary>
        /// True for the Null vector only.
        /// </summary>
        public bool IsNull()
        {
            // A vector with only one NaN component is not Null.
            return double.IsNaN(X) && double.IsNaN(Y);
        }

        public double Norme()
        {
            return Math.Sqrt(X * X + Y * Y);
        }

        public double Norme1()
        {
            return Math.Max(Math.Abs(X), Math.Abs(Y));
        }

        public double NormeSquared()
        {
            return X * X + Y * Y;
        }

        public bool IsNorme()
        {
            var n = NormeSquared();
            // Accepts a squared norm within 0.0001 of 1, which is a length within about 0.00005 of
            // 1.
            return n > 0.9999 && n < 1.0001;
        }

        public bool IsZero()
        {
            return X == 0 && Y == 0;
        }

        public TVector2D Normalize()
        {
            // A zero vector yields NaN components.
            var r = Norme();
            return new TVector2D(X / r, Y / r);
        }

        public TVector2D Rotate90()
        {
            // Quarter turn counterclockwise, e.g. (1, 0) becomes (0, 1).
            return new TVector2D(-Y, X);
        }

        public TVector2D NormalizeOrSetToDefault()
        {
            var r = Norme();
            // NaN fails r > 0 just as zero does, so both a zero and a Null vector fall back to (1,
            // 0).
            if (r > 0)
            {
                return new TVector2D(X / r, Y / r);
            }
            return new TVector2D(1, 0);
        }

        public TVector2D Scale(TVector2D scale)
        {
            return new TVector2D(X * scale.X, Y * scale.Y);
        }

        public TVector2D Absolute()
        {
            return new TVector2D(Math.Abs(X), Math.Abs(Y));
        }

        /// <summary>
        /// Each side divided by the longer one, e.g. (200, 100) gives 1 and 0.5.
        /// </summary>
        public void CalculateProportion(out double widthProportion, out double heightProportion)
        {
            double max = Math.Max(X, Y);
            widthProportion = X / max;
            heightProportion = Y / max;
        }

        /// <summary>
        /// This size scaled, keeping its proportions, to the largest that fits in rectSize less a
        /// margin on every side.
        /// </summary>
        public TVector2D ReduceSizeToFitInRect(TVector2D rectSize, double margin)
        {
            // The factor may exceed 1, so a small size grows. E.g. size (200, 100), rect (110,
            // 110), margin 5: min(100 / 200, 100 / 100) = 0.5, giving (100, 50).
            double factor = Math.Min((rectSize.X - 2 * margin) / X, (rectSize.Y - 2 * margin) / Y);
            return Multiply(factor);
        }

        public string ToDisplayableString()
        {
            return X.ToString("F2", CultureInfo.InvariantCulture) + ":" + Y.ToString("F2", CultureInfo.InvariantCulture);
        }

        public static TVector2D RandomUnitary()
        {
            // Scales the zero-to-one random value to a full turn in radians, then builds the unit
            // vector at that angle.
            return new TVector2D(TSuper.RandomDoubleBetweenZeroAndOne() * Math.PI * 2);
        }
    }
}
