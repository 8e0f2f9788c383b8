/*
 * Particle type that makes ellipses with random radii and a random color between configured
 * bounds, and draws them outlined or filled. IsConstraintMultiOk checks that each minimum radius
 * does not exceed its maximum. CreateParticule_IFP returns null when either radius it picks is
 * zero, so callers must handle a missing particle. Draw projects the particle to the screen, grows
 * its radii with elapsed time, skips it when its bound would cross a bitmap edge, and fades its
 * alpha over its lifetime when BecomesTransparent is set.
 */
using Common;
using Common.Base;
using Common.Geom;
using Common.ODX;
using Client;
using Client.Bitmap;

namespace Client.Particle
{
    [ODXDoc(Name = "Ellipse", Tip = "Ellipse.")]
    public class TParticleTypeEllipse : TParticleType
    {
        #region Attributes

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
        [ODXConstraintIsBoolean(Tip = "If true, ellipse is filled.")]
        public bool IsFilled;

        [ODXAttribute]
        [ODXConstraintIsBoolean(Tip = "If true, ellipse is becomes gradually transparent.")]
        public bool BecomesTransparent;

        #endregion Attributes

        #region Constructor

        /// <summary>
        /// Used as a constraint method; error is null only when both radius ranges are valid. Equal
        /// minimum and maximum values are accepted.
        /// </summary>
        [ODXConstraintMethod]
        public bool IsConstraintMultiOk(out string error)
        {
            if (MinRadiusX > MaxRadiusX)
            {
                error = "MinRadiusX should be inferior to MaxRadiusX";
                return false;
            }
            if (MinRadiusY > MaxRadiusY)
            {
                error = "MinRadiusY should be inferior to MaxRadiusY";
                return false;
            }
            error = null;
            return true;
        }

        public TParticleTypeEllipse()
        {
        }

        #endregion Constructor
        #region Methods

        public override TParticle CreateParticule_IFP(double startTime, float timeLength, float sizeIncreasePerSecond, TVector2D_F initialPosition, TVector2D_F initialSpeed, float angularSpeedInDegreesBySecond)
        {
            // Uniform pick within the range. Example: MinRadiusX 2, MaxRadiusX 6 and a random
            // value of 0.25 give 3.
            float radiusX = (float)(RandomDoubleBetweenZeroAndOne() * (MaxRadiusX - MinRadiusX) + MinRadiusX);
            float radiusY = (float)(RandomDoubleBetweenZeroAndOne() * (MaxRadiusY - MinRadiusY) + MinRadiusY);
            // The color is picked once per particle and stays fixed for its whole life.
            TColor color = TColor.GetRandomColorBetween(MinColor, MaxColor, 0, 1023);

            // A zero radius, possible when a minimum is 0, yields no particle.
            if (radiusX > 0 && radiusY > 0)
            {
                TParticleEllipse result = new TParticleEllipse();
                result.Init(this, startTime, timeLength, sizeIncreasePerSecond, initialPosition, initialSpeed, angularSpeedInDegreesBySecond, radiusX, radiusY, color);
                return result;
            }
            return null;
        }
        public override void Draw(TParticle particle, TBitmapCommon bitmapCommon, TMatrix2D_F projectionMatrix, float scale, double currentGameTime, TImage image)
        {
            TParticleEllipse particleEllipse = particle as TParticleEllipse;
            TVector2D_F posOnScreen = projectionMatrix.Multiply(particle.Position);
            // Growth since creation; with a negative rate the ellipse shrinks.
            float currentSizeIncrease = (float)(currentGameTime - particleEllipse.StartTime) * particleEllipse.SizeIncreasePerSecond;
            // Screen-space bound including growth, used only to cull.
            int radiusMax = (int)(scale * (particle.BoundingRadius + 0.5 * currentSizeIncrease));
            if (radiusMax > 0)
            {
                int posOnScreenX = (int)posOnScreen.X;
                int posOnScreenY = (int)posOnScreen.Y;
                // Only a particle whose whole bound fits inside the bitmap is drawn; one touching
                // an edge is skipped rather than clipped. Example: width 100 and radiusMax 10
                // allow x from 10 to 89.
                if ((posOnScreenX >= radiusMax) && (posOnScreenX <= bitmapCommon.Width - (radiusMax + 1)) && (posOnScreenY >= radiusMax) && (posOnScreenY <= bitmapCommon.Height - (radiusMax + 1)))
                {
                    TColor color = particleEllipse.Color;

                    if (BecomesTransparent)
                    {
                        // Draw receives the system's last run time, which is below EndTime for
                        // every live particle. coef therefore runs from 0 up to just under 1, and
                        // alpha fades linearly: halfway through its life, alpha 200 becomes 100.
                        double coef = (currentGameTime - particleEllipse.StartTime) / (particleEllipse.EndTime - particleEllipse.StartTime);
                        color.A = (byte)((1.0 - coef) * color.A);
                    }
                    // Apply scale.
                    int scaleRadiusX = (int)(scale * (particleEllipse.RadiusX + 0.5 * currentSizeIncrease));
                    int scaleRadiusY = (int)(scale * (particleEllipse.RadiusY + 0.5 * currentSizeIncrease));
                    // A shrinking particle can reach a zero radius, and then nothing is drawn.
                    if (scaleRadiusX > 0 && scaleRadiusY > 0)
                    {
                        if (IsFilled)
                        {
                            // TRect takes the top-left corner and a size of twice each radius.
                            bitmapCommon.FillEllipseCentered(new TRect(posOnScreenX - scaleRadiusX, posOnScreenY - scaleRadiusY, 2 * scaleRadiusX, 2 * scaleRadiusY), color);
                        }
                        else
                        {
                            bitmapCommon.DrawEllipseCentered(new TRect(posOnScreenX - scaleRadiusX, posOnScreenY - scaleRadiusY, 2 * scaleRadiusX, 2 * scaleRadiusY), color);
                        }
                    }
                }
            }
        }

        #endregion Methods
    }
}
