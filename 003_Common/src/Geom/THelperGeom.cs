/*
 * Static 2D geometry on double vectors: distances, orientation tests, projections, segment and
 * line crossings, and tangents between points and circles. CCW is the sign test behind the
 * segment, triangle, arc and tangent-side checks. The tangent methods build on each other.
 * CalculateMove treats each end as a bare point or a circle and calls
 * TangentPointFromCircleAndPoint or TwoSameSizeCircleTangent. Those rest on
 * TangentFromCircleAndPoint and TwoCircleTangent, which in turn use TwoCircleIntersection. On
 * branches that find nothing, several methods leave an input unchanged or fill their outputs with
 * fixed coordinates such as -100000 or -10000.
 */
#region Using Directives

using System;

using Common;
using Common.Geom;

#endregion

namespace Common.Helper
{

    /// <summary>
    /// Double-precision twin of THelperGeom_F: static 2D geometry helpers; every method takes its
    /// vectors by value, so parameter edits never reach the caller.
    /// </summary>
    public class THelperGeom
    {
        /// <summary>
        /// Squared values are compared, so no root is taken; a distance exactly equal to epsilon
        /// counts as less.
        /// </summary>
        public static bool IsDistance2DLessThan(TVector2D p1, TVector2D p2, double epsilon)
        {
            double d = THelperGeom.SquaredDistance2D(p1, p2);
            return d <= epsilon * epsilon;
        }
        /// <summary>
        /// p1 is a copy, so reusing it to hold the difference does not touch the caller's vector.
        /// </summary>
        public static double SquaredDistance2D(TVector2D p1, TVector2D p2)
        {
            p1.X = p2.X - p1.X;
            p1.Y = p2.Y - p1.Y;
            double s = p1.X * p1.X + p1.Y * p1.Y;
            return s;
        }
        public static double Distance2D(TVector2D p1, TVector2D p2)
        {
            double d = Math.Sqrt(THelperGeom.SquaredDistance2D(p1, p2));
            return d;
        }
        /// <summary>
        /// The larger of the two coordinate gaps; e.g. (0,0) and (3,-5) give 5.
        /// </summary>
        public static double DistanceNormeInfinite(TVector2D p1, TVector2D p2)
        {
            double d = Math.Max(Math.Abs(p1.X - p2.X), Math.Abs(p1.Y - p2.Y));
            return d;
        }

        public static TVector2D Middle(TVector2D a, TVector2D b)
        {
            return new TVector2D(0.5 * (a.X + b.X), 0.5 * (a.Y + b.Y));
        }
        /// <summary>
        /// p must project inside the segment's extent, with epsilon slack, and also lie within
        /// epsilon of that projection.
        /// </summary>
        public static bool IsPointOnSegment(TVector2D p1, TVector2D p2, TVector2D p, double epsilon)
        {
            TVector2D q;
            if (!THelperGeom.ProjectionOnSegment(p1, p2, p, out q, epsilon))
                return false;
            return THelperGeom.SquaredDistance2D(p, q) <= epsilon * epsilon;
        }
        /// <summary>
        /// Twice the signed area of triangle abc. It is positive when a, b, c turn counterclockwise
        /// in a y-up frame, negative when they turn clockwise, and zero when they are collinear;
        /// e.g. (0,0), (1,0), (0,1) gives 1.
        /// </summary>
        public static double CCW(TVector2D a, TVector2D b, TVector2D c)
        {
            double ccw = a.X * b.Y - b.X * a.Y + b.X * c.Y - c.X * b.Y + c.X * a.Y - a.X * c.Y;
            return ccw;
        }
        /// <summary>
        /// With the first point at the origin this reduces to the cross product u.X*v.Y - u.Y*v.X.
        /// </summary>
        public static double CCW(TVector2D u, TVector2D v)
        {
            return THelperGeom.CCW(TVector2D.Zero, u, v);
        }
        /// <summary>
        /// Crosses line p1-p2 with the line through p along p2-p1 turned a quarter turn. When p1
        /// equals p2 no crossing is found, so q stays p.
        /// </summary>
        public static void ProjectionOnLine(TVector2D p1, TVector2D p2, TVector2D p, out TVector2D q)
        {
            q = p;
            double xp2 = -(p2.Y - p1.Y);
            double yp2 = (p2.X - p1.X);
            THelperGeom.LineIntersection(p1, p2, p, new TVector2D(p.X + xp2, p.Y + yp2), ref q);
        }
        /// <summary>
        /// q lies on the line, so lying within the segment's x range and y range, each widened by
        /// epsilon, puts it on the segment. The swaps sort the ends of local copies only.
        /// </summary>
        public static bool ProjectionOnSegment(TVector2D p1, TVector2D p2, TVector2D p, out TVector2D q, double epsilon)
        {
            THelperGeom.ProjectionOnLine(p1, p2, p, out q);
            if (p1.X > p2.X)
            {
                double tmp = p1.X;
                p1.X = p2.X;
                p2.X = tmp;
            }
            if (q.X + epsilon < p1.X || q.X - epsilon > p2.X)
                return false;
            if (p1.Y > p2.Y)
            {
                double tmp = p1.Y;
                p1.Y = p2.Y;
                p2.Y = tmp;
            }
            if (q.Y + epsilon < p1.Y || q.Y - epsilon > p2.Y)
                return false;
            return true;
        }

        public static int Sign(double d)
        {
            if (d > 0)
                return 1;
            if (d < 0)
                return -1;
            return 0;
        }
        /// <summary>
        /// A crossing needs each segment's ends on opposite sides of the other's line. An end lying
        /// on the other line gives sign 0, so touching at an end counts when the other pair of
        /// signs differs. Two collinear segments give all zeros and count as not crossing, even
        /// when they overlap.
        /// </summary>
        public static bool DoesSegmentIntersectionExist(TVector2D p1, TVector2D p2, TVector2D p3, TVector2D p4)
        {
            bool intersectionExist;
            int s1 = THelperGeom.Sign(THelperGeom.CCW(p1, p2, p3));
            int s2 = THelperGeom.Sign(THelperGeom.CCW(p1, p2, p4));
            int s3 = THelperGeom.Sign(THelperGeom.CCW(p3, p4, p1));
            int s4 = THelperGeom.Sign(THelperGeom.CCW(p3, p4, p2));
            intersectionExist = (s1 != s2 && s3 != s4);
            return intersectionExist;
        }
        /// <summary>
        /// ua is the weight on p1 of the crossing point (1 at p1, 0 at p2) and ub the matching
        /// weight on p3 along p3-p4. Both must lie in [-epsilon, 1+epsilon], so epsilon is a
        /// fraction of each segment, not a distance. Example: p1 (0,0), p2 (2,0), p3 (1,-1), p4
        /// (1,3) give denom -8, ua 0.5, ub 0.75 and p (1,0).
        /// </summary>
        public static bool SegmentIntersection(TVector2D p1, TVector2D p2, TVector2D p3, TVector2D p4, double epsilon, out TVector2D p)
        {
            p.X = -100000;
            p.Y = -100000;
            // denom is zero when the two directions are parallel; p then keeps the values set
            // above.
            double denom = (p4.Y - p3.Y) * (p1.X - p2.X) - (p1.Y - p2.Y) * (p4.X - p3.X);
            if (THelperGeom.IsCloseToZero(denom))
                return false;
            double ua = ((p4.Y - p3.Y) * (p4.X - p2.X) - (p4.X - p3.X) * (p4.Y - p2.Y)) / denom;
            if (ua < -epsilon)
                return false;
            if (ua > (1 + epsilon))
                return false;
            double ub = ((p4.Y - p2.Y) * (p1.X - p2.X) - (p1.Y - p2.Y) * (p4.X - p2.X)) / denom;
            if (ub < -epsilon)
                return false;
            if (ub > (1 + epsilon))
                return false;
            p.X = ua * p1.X + (1 - ua) * p2.X;
            p.Y = ua * p1.Y + (1 - ua) * p2.Y;
            return true;
        }
        private static bool IsCloseToZero(double d)
        {
            // The threshold is tiny, so it catches only exactly or almost exactly parallel lines.
            return d > -THelperGeom.Epsilon() && d < THelperGeom.Epsilon();
        }

        /// <summary>
        /// The smallest value told apart from zero, e.g. for the orientation of a triangle.
        /// </summary>
        public static double Epsilon()
        {
            return 1E-14;
        }

        /// <summary>
        /// Cuts segment p1-p2 down to the part that lies within the arc's sector (the disc radius
        /// is not applied). pdown and pup are the ends of that part, in the p1 to p2 order; false
        /// when no part of the segment is in the sector.
        /// </summary>
        public static bool ClipSegmentByArc(TArc2D arc, TVector2D p1, TVector2D p2, out TVector2D pdown, out TVector2D pup)
        {
            // On a false return pdown and pup keep p1 and p2.
            pdown = p1;
            pup = p2;
            TVector2D u = arc.Begin.Remove(arc.Center);
            TVector2D w = arc.End.Remove(arc.Center);
            if (THelperGeom.CCW(u, w) < 0)
            {
                TVector2D tmp = u;
                u = w;
                w = tmp;
            }
            // The sector is where both sides hold: left of u and right of w. Each side is linear
            // along the segment, so it keeps one interval of the parameter t in [0, 1].
            double tMin = 0;
            double tMax = 1;
            double[] side1 = new double[] { THelperGeom.CCW(u, p1.Remove(arc.Center)), THelperGeom.CCW(p1.Remove(arc.Center), w) };
            double[] side2 = new double[] { THelperGeom.CCW(u, p2.Remove(arc.Center)), THelperGeom.CCW(p2.Remove(arc.Center), w) };
            for (int i = 0; i < 2; i++)
            {
                double a = side1[i];
                double b = side2[i];
                if (a < 0 && b < 0)
                {
                    return false;
                }
                if (a < 0)
                {
                    // One end is outside and the other on or inside, so this side's value passes
                    // zero at t = a/(a-b). For example a = -1 and b = 3 give t = 0.25, which
                    // raises tMin; a value of exactly 0 counts as inside.
                    tMin = Math.Max(tMin, a / (a - b));
                }
                else if (b < 0)
                {
                    tMax = Math.Min(tMax, a / (a - b));
                }
            }
            // Each side alone can keep part of the segment while their kept parts do not overlap,
            // which leaves no point in the sector.
            if (tMin > tMax)
            {
                return false;
            }
            TVector2D v = p2.Remove(p1);
            pdown = p1.Add(v.Multiply(tMin));
            pup = p1.Add(v.Multiply(tMax));
            return true;
        }

        /// <summary>
        /// Same ua as SegmentIntersection but on infinite lines, so there is no range test; i is
        /// left as passed when the lines are parallel.
        /// </summary>
        public static bool LineIntersection(TVector2D p1, TVector2D p2, TVector2D p3, TVector2D p4, ref TVector2D i)
        {
            double denom = (p4.Y - p3.Y) * (p1.X - p2.X) - (p1.Y - p2.Y) * (p4.X - p3.X);
            if (THelperGeom.IsCloseToZero(denom))
                return false;
            double ua = ((p4.Y - p3.Y) * (p4.X - p2.X) - (p4.X - p3.X) * (p4.Y - p2.Y)) / denom;
            i.X = ua * p1.X + (1 - ua) * p2.X;
            i.Y = ua * p1.Y + (1 - ua) * p2.Y;
            return true;
        }
        /// <summary>
        /// Epsilon lets a projection just past an end still count. Otherwise the nearer end stands
        /// in for the projection, and s1 wins ties.
        /// </summary>
        public static double DistancePointSegmentSquared(TVector2D p, TVector2D s1, TVector2D s2, double epsilon, out TVector2D projection)
        {
            double d;
            if (THelperGeom.ProjectionOnSegment(s1, s2, p, out projection, epsilon))
            {
                d = THelperGeom.SquaredDistance2D(p, projection);
            }
            else
            {
                d = THelperGeom.SquaredDistance2D(p, s1);
                double d2 = THelperGeom.SquaredDistance2D(p, s2);
                if (d2 < d)
                {
                    d = d2;
                    projection = s2;
                }
                else
                    projection = s1;
            }
            return d;
        }

        /// <summary>
        /// t places p's projection along s1-s2, 0 at s1 and 1 at s2, and is clamped to the ends;
        /// e.g. s1 (0,0), s2 (4,0), p (1,3) give t 0.25 and 9. A zero-length segment is measured to
        /// s1.
        /// </summary>
        public static double DistancePointSegmentSquared(TVector2D p, TVector2D s1, TVector2D s2)
        {
            TVector2D v = s2.Remove(s1);
            double normeSquared = v.NormeSquared();
            if (normeSquared == 0)
                return THelperGeom.SquaredDistance2D(s1, p);
            double t = ((p.X - s1.X) * v.X + (p.Y - s1.Y) * v.Y) / normeSquared;
            if (t < 0)
                return THelperGeom.SquaredDistance2D(p, s1);
            if (t >= 1)
                return THelperGeom.SquaredDistance2D(p, s2);
            TVector2D proj = new TVector2D(s1.X + t * v.X, s1.Y + t * v.Y);
            return THelperGeom.SquaredDistance2D(p, proj);
        }
        /// <summary>
        /// Each ccw is positive when p is left of an edge, so the triangle must come in
        /// counterclockwise order; for a clockwise one, inside points give negative values and the
        /// result is false. excludeBorder decides whether a zero ccw, p on an edge line, passes.
        /// </summary>
        public static bool IsPointInTriangle(TVector2D p1, TVector2D p2, TVector2D p3, TVector2D p, bool excludeBorder)
        {
            double ccw1 = THelperGeom.CCW(p, p1, p2);
            double ccw2 = THelperGeom.CCW(p, p2, p3);
            double ccw3 = THelperGeom.CCW(p, p3, p1);
            if (excludeBorder)
                return (ccw1 > 0 && ccw2 > 0 && ccw3 > 0);
            return (ccw1 >= 0 && ccw2 >= 0 && ccw3 >= 0);
        }
        /// <summary>
        /// The incircle determinant of p against the circle through p1, p2, p3, expanded by
        /// cofactors; for a counterclockwise triangle it is positive when p is inside. Example: p1
        /// (1,0), p2 (0,1), p3 (-1,0) and p (0,0) give t = 2, so true.
        /// </summary>
        public static bool IsPointInCircle(TVector2D p1, TVector2D p2, TVector2D p3, TVector2D p)
        {
            double p1Square = p1.X * p1.X + p1.Y * p1.Y;
            double p2Square = p2.X * p2.X + p2.Y * p2.Y;
            double p3Square = p3.X * p3.X + p3.Y * p3.Y;
            double pSquare = p.X * p.X + p.Y * p.Y;
            double d1 = p2.X * p3.Y - p2.Y * p3.X;
            double d2 = p2.X * p3Square - p2Square * p3.X;
            double d3 = p2.X - p3.X;
            double d4 = p2.Y * p3Square - p2Square * p3.Y;
            double d5 = p2.Y - p3.Y;
            double d6 = p2Square - p3Square;

            double t1 = p1.Y * d6 - p1Square * d5 + d4;
            double t2 = p1.X * d6 - p1Square * d3 + d2;
            double t3 = p1.X * d5 - p1.Y * d3 + d1;
            double t4 = p1.X * d4 - p1.Y * d2 + p1Square * d1;
            double t = t4 - p.X * t1 + p.Y * t2 - pSquare * t3;
            // Only values above 0.0001 count, so p on the circle or barely inside gives false.
            return (t > 0.0001);
        }
        /// <summary>
        /// Both ends move inward by distanceToEndPoint along the segment and p is projected onto
        /// the line. Each coordinate of q that lies more than epsilon beyond the shortened range is
        /// then set to that range's end. A segment shorter than epsilon gives p1.
        /// </summary>
        public static void ProjectionOnShortenedSegment(TVector2D p1, TVector2D p2, TVector2D p, double distanceToEndPoint, out TVector2D q, double epsilon)
        {
            double d = THelperGeom.Distance2D(p1, p2);
            if (d < epsilon)
            {
                q = p1;
                return;
            }
            double xOff = (distanceToEndPoint * (p2.X - p1.X) / d);
            double yOff = (distanceToEndPoint * (p2.Y - p1.Y) / d);
            p1.X += xOff;
            p1.Y += yOff;
            p2.X -= xOff;
            p2.Y -= yOff;
            THelperGeom.ProjectionOnLine(p1, p2, p, out q);
            if (p1.X > p2.X)
            {
                double tmp = p1.X;
                p1.X = p2.X;
                p2.X = tmp;
            }
            if (p1.Y > p2.Y)
            {
                double tmp = p1.Y;
                p1.Y = p2.Y;
                p2.Y = tmp;
            }
            if (q.X + epsilon < p1.X)
                q.X = p1.X;
            if (q.X - epsilon > p2.X)
                q.X = p2.X;
            if (q.Y + epsilon < p1.Y)
                q.Y = p1.Y;
            if (q.Y - epsilon > p2.Y)
                q.Y = p2.Y;
        }
        /// <summary>
        /// Tangent points are where circle (c, r) meets the circle around p whose radius is the
        /// tangent length sqrt(d²-r²). Returns 0 with default outputs when p is inside, 1 with p1 =
        /// p when p is within epsilon of the circle, else 2. Example: c (0,0), r 3, p (5,0) give
        /// tangent length 4, p1 (1.8,-2.4) and p2 (1.8,2.4).
        /// </summary>
        public static int TangentFromCircleAndPoint(TVector2D c, double r, TVector2D p, double epsilon, out TVector2D p1, out TVector2D p2)
        {
            p1 = default(TVector2D);
            p2 = default(TVector2D);
            double d = THelperGeom.Distance2D(c, p);
            if (d < r - epsilon)
                return 0;
            if (d >= r - epsilon && d <= r + epsilon)
            {
                p1 = p;
                return 1;
            }
            double r2 = Math.Sqrt((d * d - r * r));
            THelperGeom.TwoCircleIntersection(c, r, p, r2, out p1, out p2);
            return 2;
        }
        /// <summary>
        /// The circle is centred on end when centerIsEndPoint, else on start. returnLeftPoint picks
        /// the tangent point left of start to end (CCW positive), otherwise the other one. A single
        /// touching point is used as is; when the point lies inside the circle both candidates are
        /// default, and so is p.
        /// </summary>
        public static void TangentPointFromCircleAndPoint(TVector2D start, TVector2D end, double r, double epsilon, bool returnLeftPoint, bool centerIsEndPoint, out TVector2D p)
        {
            TVector2D p1;
            TVector2D p2;
            int n;
            if (centerIsEndPoint)
                n = THelperGeom.TangentFromCircleAndPoint(end, r, start, epsilon, out p1, out p2);
            else
                n = THelperGeom.TangentFromCircleAndPoint(start, r, end, epsilon, out p1, out p2);
            if (n == 1 || (THelperGeom.CCW(start, end, p1) > 0) == returnLeftPoint)
                p = p1;
            else
                p = p2;
        }

        /// <summary>
        /// Finds the chord's midpoint on the centre line, then steps half the chord each way along
        /// the perpendicular. Circles that do not meet make the root's argument negative and the
        /// coordinates NaN, and equal centres divide by zero.
        /// </summary>
        public static void TwoCircleIntersection(TVector2D p1, double r1, TVector2D p2, double r2, out TVector2D a, out TVector2D b)
        {
            double n = THelperGeom.Distance2D(p1, p2);
            double denom = 2 * n * n;
            // t1 times n is half the chord length, and t2 shifts the chord's midpoint from the
            // centres' midpoint toward the smaller circle.
            double t1 = (Math.Sqrt(((((r1 + r2) * (r1 + r2) - n * n) * (n * n - (r1 - r2) * (r1 - r2))))) / denom);
            double t2 = (r1 * r1 - r2 * r2) / denom;
            double xm = (p1.X + p2.X) / 2 + (p2.X - p1.X) * t2;
            double dx = (p2.Y - p1.Y) * t1;
            double ym = (p1.Y + p2.Y) / 2 + (p2.Y - p1.Y) * t2;
            double dy = (p2.X - p1.X) * t1;
            a.X = xm + dx;
            a.Y = ym - dy;
            b.X = xm - dx;
            b.Y = ym + dy;
        }
        public static int TwoCircleTangent(TVector2D p1, double r1,
                                           TVector2D p2, double r2,
                                           out TVector2D /*between p1 and p2*/ a1, out TVector2D a2,
                                           out TVector2D /*around p1 and p2*/ b1, out TVector2D b2,
                                           out TVector2D /*between p1 and p2, perpendicular*/ c1, out TVector2D c2,
                                           out TVector2D /*around p1 and p2, perpendicular*/ d1, out TVector2D d2)
        {
            double n = THelperGeom.Distance2D(p1, p2);
            double xA, yA;
            double xB, yB;
            double xC;

            double k, u, v, t, x, xp, xm, yp, ym;
            // (v, u) is the unit left normal of p1 to p2, so the a outputs are both centres moved
            // left by the radius and the b outputs both moved right: the two parallel tangents.
            if (r1 == r2)
            {
                v = -(p2.Y - p1.Y) / n;
                u = (p2.X - p1.X) / n;
                t = (p2.X - p1.X) / n;
                x = (p2.Y - p1.Y) / n;

                xA = p1.X + v * r1;
                yA = p1.Y + u * r1;
                xp = p2.X + v * r2;
                yp = p2.Y + u * r2;

                xB = p1.X - v * r1;
                yB = p1.Y - u * r1;
                xm = p2.X - v * r2;
                ym = p2.Y - u * r2;

                a1.X = xA;
                a1.Y = yA;
                a2.X = xp;
                a2.Y = yp;

                b1.X = xB;
                b1.Y = yB;
                b2.X = xm;
                b2.Y = ym;

                // Crossing tangents need the circles apart. The point on circle 1 lies xC along p1
                // to p2 and k across it. Example: r 1 and n 4 give k ≈ 0.866 and xC 0.5, the point
                // where the tangent from the midpoint touches; 4 is returned.
                if (r1 + r2 < n)
                {
                    k = 2 * r1 / n * Math.Sqrt(0.25 * n * n - r1 * r1);
                    xC = Math.Sqrt(r1 * r1 - k * k);

                    xA = p1.X + t * xC + v * k;
                    yA = p1.Y + x * xC + u * k;
                    xp = p2.X - t * xC - v * k;
                    yp = p2.Y - x * xC - u * k;

                    xB = p1.X + t * xC - v * k;
                    yB = p1.Y + x * xC - u * k;
                    xm = p2.X - t * xC + v * k;
                    ym = p2.Y - x * xC + u * k;

                    c1.X = xA;
                    c1.Y = yA;
                    c2.X = xp;
                    c2.Y = yp;
                    d1.X = xB;
                    d1.Y = yB;
                    d2.X = xm;
                    d2.Y = ym;
                    return 4;
                }
                // Touching circles share only the midpoint; 3 is returned and the d outputs get
                // -10000.
                if (r1 + r2 == n)
                {
                    c1.X = c2.X = 0.5 * (p1.X + p2.X);
                    c1.Y = c2.Y = 0.5 * (p1.Y + p2.Y);
                    d1.X = d1.Y = d2.X = d2.Y = -10000;
                    return 3;
                }
                // Overlapping circles get only the parallel pairs, with the c and d outputs filled
                // with -10000, and 2 is returned.
                c1.X = c1.Y = c2.X = c2.Y = -10000;
                d1.X = d1.Y = d2.X = d2.Y = -10000;
                return 2;
            }
            else
            {
                // Unequal radii need the circles apart; otherwise every output is -10000 and 0 is
                // returned.
                if (r1 + r2 < n)
                {
                    TVector2D el = p1.Remove(p2).Normalize();
                    // pMiddle = p1 + (p2-p1)·r1/(r1+r2), the point dividing the centres in ratio
                    // r1:r2, which crossing tangents pass through; tangents from it to each circle
                    // give the c and d pairs.
                    TVector2D pMiddle = p1.Remove(el.Multiply(n * r1 / (r1 + r2)));
                    
                    THelperGeom.TangentFromCircleAndPoint(p2, r2, pMiddle, (r1 + r2) / 10000, out c2, out d2);
                    THelperGeom.TangentFromCircleAndPoint(p1, r1, pMiddle, (r1 + r2) / 10000, out c1, out d1);
                    // When the two circles' tangent pairs turn opposite ways about pMiddle, c1 and
                    // d1 are swapped so both pairs turn the same way.
                    if (THelperGeom.CCW(c2.Remove(pMiddle), d2.Remove(pMiddle)) * THelperGeom.CCW(c1.Remove(pMiddle), d1.Remove(pMiddle)) < 0)
                    {
                        TVector2D tmp = d1;
                        d1 = c1;
                        c1 = tmp;
                    }

                    // Parallel-side tangents meet outside both circles, beyond the smaller one, at
                    // the point dividing the centres externally in ratio r1:r2. Example: r1 1, r2
                    // 2 and n 3 put pMiddle 3 past p1, 6 from p2.
                    if (r1 < r2)
                    {
                        pMiddle = p1.Add(el.Multiply(n * r1 / (r2 - r1)));
                        THelperGeom.TangentFromCircleAndPoint(p2, r2, pMiddle, (r1 + r2) / 10000, out a2, out b2);
                        THelperGeom.TangentFromCircleAndPoint(p1, r1, pMiddle, (r1 + r2) / 10000, out a1, out b1);
                        if (THelperGeom.CCW(a2.Remove(pMiddle), b2.Remove(pMiddle)) * THelperGeom.CCW(a1.Remove(pMiddle), b1.Remove(pMiddle)) < 0)
                        {
                            TVector2D tmp = b1;
                            b1 = a1;
                            a1 = tmp;
                        }
                    }
                    else
                    {
                        pMiddle = p2.Remove(el.Multiply(n * r2 / (r1 - r2)));
                        THelperGeom.TangentFromCircleAndPoint(p2, r2, pMiddle, (r1 + r2) / 10000, out a2, out b2);
                        THelperGeom.TangentFromCircleAndPoint(p1, r1, pMiddle, (r1 + r2) / 10000, out a1, out b1);
                        if (THelperGeom.CCW(a2.Remove(pMiddle), b2.Remove(pMiddle)) * THelperGeom.CCW(a1.Remove(pMiddle), b1.Remove(pMiddle)) < 0)
                        {
                            TVector2D tmp = b1;
                            b1 = a1;
                            a1 = tmp;
                        }
                    }
                    return 4;
                }
                a1.X = a1.Y = a2.X = a2.Y = -10000;
                b1.X = b1.Y = b2.X = b2.Y = -10000;
                c1.X = c1.Y = c2.X = c2.Y = -10000;
                d1.X = d1.Y = d2.X = d2.Y = -10000;
                return 0;
            }
        }

        /// <summary>
        /// Equal points give back the points themselves. Otherwise each point is a circle of
        /// radius, and the flags choose which tangent joins them; orig lies on previous and end on
        /// next.
        /// </summary>
        public static void TwoSameSizeCircleTangent(TVector2D previousPoint, bool isPreviousOnTheRight, TVector2D nextPoint, bool isNextOnTheRight, double radius, out TVector2D orig, out TVector2D end)
        {
            if (previousPoint.IsEqual(nextPoint))
            {
                orig = previousPoint;
                end = nextPoint;
                return;
            }
            TVector2D a1, a2, b1, b2, c1, c2, d1, d2;
            // The locals are bound to the callee's outputs out of name order: local c gets the
            // callee's second pair, local d its third and local b its fourth. next is the callee's
            // first circle, so outputs ending in 2 lie on previous and those ending in 1 on next.
            int n = THelperGeom.TwoCircleTangent(nextPoint, radius, previousPoint, radius, out a1, out a2, out c1, out c2, out d1, out d2, out b1, out b2);
            // Opposite sides need a crossing tangent. With n 4, the side of local d1 relative to
            // previous to next chooses between the third and fourth pairs; otherwise the third
            // pair is taken as it stands.
            if (isNextOnTheRight != isPreviousOnTheRight)
            {
                if (n == 4)
                {
                    if (THelperGeom.CCW(previousPoint, nextPoint, d1) > 0 == isNextOnTheRight)
                    {
                        orig = d2;
                        end = d1;
                    }
                    else
                    {
                        orig = b2;
                        end = b1;
                    }
                    return;
                }
                orig = d2;
                end = d1;
            }
            else
            {
                // Same side: one of the two parallel tangents, the first or second pair, chosen by
                // which side a1 lies on.
                if (THelperGeom.CCW(previousPoint, nextPoint, a1) > 0 == isNextOnTheRight)
                {
                    orig = a2;
                    end = a1;
                }
                else
                {
                    orig = c2;
                    end = c1;
                }
            }
            return;
        }

        public static double GetAngle(double dx, double dy)
        {
            TVector2D v = new TVector2D(dx, dy);
            return v.Angle();
        }

        /// <summary>
        /// Each end is either a bare point or a circle of radius around it, and the OnTheRight
        /// flags choose which tangent to a circle is used. orig and end2 are the ends of the
        /// resulting straight stretch; two bare points give themselves.
        /// </summary>
        public static void CalculateMove(TVector2D origin, bool originIsPoint, bool originIsOnTheRight, TVector2D end, bool endIsPoint, bool endIsOnTheRight, double radius, double epsilon, out TVector2D orig, out TVector2D end2)
        {
            if (originIsPoint)
            {
                if (endIsPoint)
                {
                    orig = origin;
                    end2 = end;
                }
                else
                {
                    TVector2D end3;
                    THelperGeom.TangentPointFromCircleAndPoint(origin, end, radius, epsilon, endIsOnTheRight, true, out end3);
                    orig = origin;
                    end2 = end3;
                }
            }
            else
            {
                if (endIsPoint)
                {
                    TVector2D orig2;
                    THelperGeom.TangentPointFromCircleAndPoint(origin, end, radius, epsilon, originIsOnTheRight, false, out orig2);
                    orig = orig2;
                    end2 = end;
                }
                else
                    THelperGeom.TwoSameSizeCircleTangent(origin, originIsOnTheRight, end, endIsOnTheRight, radius, out orig, out end2);
            }
        }

        /// <summary>
        /// Crossing segments are 0 apart. Otherwise the closest pair of points always includes an
        /// endpoint, so the least of the four endpoint-to-segment distances is the answer.
        /// </summary>
        public static double DistanceSegmentSegmentSquared(TVector2D p1, TVector2D p2, TVector2D q1, TVector2D q2)
        {
            if (DoesSegmentIntersectionExist(p1, p2, q1, q2))
                return 0;
            return Math.Min(Math.Min(DistancePointSegmentSquared(p1, q1, q2), DistancePointSegmentSquared(p2, q1, q2)),
                            Math.Min(DistancePointSegmentSquared(q1, p1, p2), DistancePointSegmentSquared(q2, p1, p2)));
        }
    }
}
