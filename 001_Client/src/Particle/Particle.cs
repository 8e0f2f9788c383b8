/*
 * Defines a configurable rectangle particle type and the particle instances it creates.
 * TParticleTypeRectangle holds the ODX attribute ranges for the radii and the color.
 * CreateParticule_IFP picks random values inside those ranges and passes them to
 * TParticleRectangle.Init, which stores them with the base particle state. At draw time the type
 * reads those values back, grows the radii with elapsed time, can fade the alpha over the
 * particle's lifetime, and draws a rectangle centered on the projected position.
 */
using System;
using Common.Lib;
using Common.ODX;
using Common.Geom;
using Client.Bitmap;

namespace Client.Particle
{
    [ODXDocAttribute(Name = "Rectangle", Tip = "Rectangle.")]
    public class TParticleTypeRectangle : TParticleType
    {
        [ODXAttribute]
        [ODXConstraintIsDoublePositiveOrZero(Tip = "Particle minimum horizontal radius.")]
        public double MinRadiusX;

        [ODXAttribute]
        [ODXConstraintIsDoublePositiveOrZero(Tip = "Particle maximum horizontal radius.")]
        public double MaxRadiusX;

        [ODXAttribute]
        [ODXConstraintIsDoublePositiveOrZero(Tip = "Particle minimum vertical radius.")]
        public double MinRadiusY;

        [ODXAttribute]
        [ODXConstraintIsDoublePositiveOrZero(Tip = "Particle maximum vertical radius.")]
        public double MaxRadiusY;

        [ODXAttribute]
        [ODXConstraintIsColor(Tip = "Min Color.")]
        public TColor MinColor;

        [ODXAttribute]
        [ODXConstraintIsColor(Tip = "Max Color.")]
        public TColor MaxColor;

        [ODXAttribute]
        [ODXConstraintIsBoolean(Tip = "If true, rectangle is becomes gradually transparent.")]
        public bool BecomesTransparent;

        /// <summary>
        /// Checks the rule that spans two fields, which the single-field constraints cannot
        /// express. Equal minimum and maximum pass and give a fixed radius, and X is reported
        /// before Y when both fail.
        /// </summary>
        [ODXConstraintMethod]
        public bool IsConstraintMultiOk(out string error)
        {
            if (MinRadiusX > MaxRadiusX) { error = "MinRadiusX should be inferior to MaxRadiusX"; return false; }
            if (MinRadiusY > MaxRadiusY) { error = "MinRadiusY should be inferior to MaxRadiusY"; return false; }
            error = null;
            return true;
        }

        public override TParticle CreateParticule_IFP(double startTime, float timeLength, float sizeIncreasePerSecond, TVector2D_F initialPosition, TVector2D_F initialSpeed, float angularSpeedInDegreesBySecond)
        {
            // Uniform pick between Min and Max: a draw of 0.5 with MinRadiusX 2 and MaxRadiusX 6
            // gives 0.5*4+2 = 4.
            var radiusX = (float)((TSuper.RandomDoubleBetweenZeroAndOne() * (MaxRadiusX - MinRadiusX)) + MinRadiusX);
            var radiusY = (float)((TSuper.RandomDoubleBetweenZeroAndOne() * (MaxRadiusY - MinRadiusY)) + MinRadiusY);
            TColor color = TColor.GetRandomColorBetween(MinColor, MaxColor, 0, 1023);

            // A zero radius on either axis, for instance MinRadiusY and MaxRadiusY both 0, yields
            // null instead of a particle, so callers must handle a null result.
            if (radiusX > 0 && radiusY > 0)
            {
                TParticleRectangle particle = new TParticleRectangle();
                particle.Init(this, startTime, timeLength, sizeIncreasePerSecond, initialPosition, initialSpeed, angularSpeedInDegreesBySecond, radiusX, radiusY, color);
                return particle;
            }
            else
            {
                return null;
            }
        }

        public override void Draw(TParticle particle, TBitmapCommon bitmapCommon, TMatrix2D_F projectionMatrix, float scale, double currentGameTime, TImage image)
        {
            TParticleRectangle particleRectangle = particle as TParticleRectangle;
            TVector2D_F position = projectionMatrix.Multiply(particle.Position);
            // Growth since spawn. Half of it is added to each radius below, so full width and
            // height each grow by increase; 2 s elapsed at 1 unit/s adds 1 to each radius.
            double increase = (currentGameTime-particleRectangle.StartTime)*particleRectangle.SizeIncreasePerSecond;
            int boundingRadius = (int)(scale*(particle.BoundingRadius + 0.5*increase));
            if (boundingRadius > 0)
            {
                int centerX = (int)position.X;
                int centerY = (int)position.Y;
                // Draws only when the whole bounding square fits inside the bitmap, so particles
                // touching an edge are skipped rather than clipped. Width 100 and bounding radius
                // 10 accept centerX from 10 to 89.
                if ((centerX >= boundingRadius) && (centerX <= bitmapCommon.Width-boundingRadius-1) && (centerY >= boundingRadius) && (centerY <= bitmapCommon.Height-boundingRadius-1))
                {
                    TColor color = particleRectangle.Color;
                    if (BecomesTransparent)
                    {
                        // Fraction of the lifetime elapsed, 0 at StartTime and 1 at EndTime, and
                        // alpha scales by its complement: start 10, end 14 and now 11 give 0.25,
                        // so alpha 255 becomes 191.
                        double coefWhite = (currentGameTime-particleRectangle.StartTime)/(particleRectangle.EndTime-particleRectangle.StartTime);
                        color.A = (byte)((1-coefWhite)*color.A);
                    }

                    // Example: RadiusX 3, increase 2 and scale 2 give (int)(2*(3+1)) = 8, so the
                    // rectangle spans 16 pixels centered on centerX.
                    int radiusX = (int)(scale*(particleRectangle.RadiusX + 0.5*increase));
                    int radiusY = (int)(scale*(particleRectangle.RadiusY + 0.5*increase));
                    bitmapCommon.DrawRectangle(new TRect(centerX-radiusX, centerY-radiusY, 2*radiusX, 2*radiusY), color);
                }
            }
        }
    }

    /// <summary>
    /// Holds the state of one rectangle particle. Its radii and color are set by Init and
    /// afterwards only read, by TParticleTypeRectangle.Draw.
    /// </summary>
    public class TParticleRectangle : TParticle
    {
        private TColor m_Color;
        private double m_RadiusX = 0;
        private double m_RadiusY = 0;

        public TColor Color
        {
            get { return m_Color; }
        }

        public double RadiusX
        {
            get { return m_RadiusX; }
        }
    
        public double RadiusY
        {
            get { return m_RadiusY; }
        }

        public TParticleRectangle()
        {
        }

        public void Init(TParticleType particleType, double startTime, float timeLength, float sizeIncreasePerSecond, TVector2D_F initialPosition, TVector2D_F initialSpeed, float angularSpeedInDegreesBySecond, float radiusX, float radiusY, TColor color)
        {
            // The larger radius becomes the base bounding radius, which Draw uses for its
            // on-screen visibility test.
            Init(particleType, startTime, timeLength, sizeIncreasePerSecond, initialPosition, initialSpeed, angularSpeedInDegreesBySecond, (float)Math.Max(radiusX, radiusY));
            m_Color = color;
            m_RadiusX = radiusX;
            m_RadiusY = radiusY;
        }
    }
}
