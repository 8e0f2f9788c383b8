/*
 * Particle type that draws a bitmap, chosen by IdImageVer, scaled to each particle's random radii
 * and optionally rotated and faded. Init_IFN loads the bitmap through the view's factory and
 * reloads it when IdImageVer changes; until it has loaded, CreateParticule_IFP returns null. New
 * particles come from m_Cache when it holds any, and TParticleImage.Remove refills it as particles
 * expire, so particles are recycled. Draw renders the bitmap into the system's shared scratch
 * image with a scale or rotate-and-scale matrix, then blends that image into the target with the
 * blend mode and transparency, and releases the scratch memory.
 */
using System;
using Common;
using Common.Base;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Client;
using Client.Bitmap;

using Client.View;

namespace Client.Particle
{
    [ODXDoc(Name = "Image", Tip = "Image.")]
    public class TParticleTypeImage : TParticleType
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
        [ODXConstraintIsBoolean(Tip = "If true, image is becomes gradually transparent.")]
        public bool BecomesTransparent;

        [ODXAttribute]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Blend mode to combine source image to background.")]
        public TBlendMode BlendMode;

        [ODXAttribute]
        [ODXConstraintIsImage(Tip = "Image to draw in rectangle.")]
        public int IdImageVer;
        /// <summary>
        /// The IdImageVer that m_BitmapCommon was loaded for; a mismatch triggers a reload.
        /// </summary>
        private int m_InitializedIdImageVer;

        /// <summary>
        /// Null until Init_IFN runs; creating and drawing particles both depend on it.
        /// </summary>
        private TBitmapCommon m_BitmapCommon;

        /// <summary>
        /// Pool of expired particles, used by TParticleImage.Remove and by creation, always under a
        /// lock on the list itself.
        /// </summary>
        internal TList<TParticleImage> m_Cache;

        #endregion Attributes

        #region Constructor

        public TParticleTypeImage()
        {
            m_Cache = new TList<TParticleImage>();
        }

        #endregion Constructor
        #region Methods

        public override void Init_IFN(TView view)
        {
            // Loads only on the first call or when the configured image has changed, so repeated
            // calls cost little.
            if (m_BitmapCommon == null || m_InitializedIdImageVer != IdImageVer)
            {
                m_BitmapCommon = view.LeefFactory.CreateBitmap_IFP(IdImageVer);
                m_InitializedIdImageVer = IdImageVer;
            }
        }
        public override TParticle CreateParticule_IFP(double startTime, float timeLength, float sizeIncreasePerSecond, TVector2D_F initialPosition, TVector2D_F initialSpeed, float angularSpeedInDegreesBySecond)
        {
            if (m_BitmapCommon != null)
            {
                // Same uniform pick as the ellipse type: Min + random * (Max - Min).
                float radiusX = (float)(RandomDoubleBetweenZeroAndOne() * (MaxRadiusX - MinRadiusX) + MinRadiusX);
                float radiusY = (float)(RandomDoubleBetweenZeroAndOne() * (MaxRadiusY - MinRadiusY) + MinRadiusY);

                if (radiusX > 0 && radiusY > 0)
                {
                    if (m_Cache != null)
                    {
                        TParticleImage result;
                        // Reuses a pooled particle when one exists; Init overwrites all of its
                        // state.
                        // The cache is locked: a particle system's finalizer adds to it from the
                        // finalizer thread.
                        lock (m_Cache)
                        {
                            if (m_Cache.Count > 0)
                            {
                                // Takes the particle most recently returned to the pool.
                                result = m_Cache.RemoveLastAndReturnIt();
                            }
                            else
                            {
                                result = new TParticleImage();
                            }
                        }
                        if (result != null)
                        {
                            result.Init(this, startTime, timeLength, sizeIncreasePerSecond, initialPosition, initialSpeed, angularSpeedInDegreesBySecond, radiusX, radiusY);
                            return result;
                        }
                        return null;
                    }
                    return null;
                }
                return null;
            }
            return null;
        }
        public override void Draw(TParticle particle, TBitmapCommon bitmapCommon, TMatrix2D_F projectionMatrix, float scale, double currentGameTime, TImage image)
        {
            TParticleImage particleImage = particle as TParticleImage;
            TVector2D_F posOnScreen = projectionMatrix.Multiply(particle.Position);
            float timelength = (float)(currentGameTime - particleImage.StartTime);
            float currentSizeIncrease = timelength * particleImage.SizeIncreasePerSecond;
            // Unlike the ellipse type, the cull bound has no growth term and uses BoundingRadius
            // alone.
            int radiusMax = (int)(scale * (particle.BoundingRadius));
            if (radiusMax > 0)
            {
                int posOnScreenX = (int)posOnScreen.X;
                int posOnScreenY = (int)posOnScreen.Y;
                // Drawn only when the whole bound fits inside the target. Example: height 80 and
                // radiusMax 8 allow y from 8 to 71.
                if ((posOnScreenX >= radiusMax) && (posOnScreenX <= bitmapCommon.Width - (radiusMax + 1)) && (posOnScreenY >= radiusMax) && (posOnScreenY <= bitmapCommon.Height - (radiusMax + 1)))
                {
                    // Apply scale.
                    int scaleRadiusX = (int)(scale * (particleImage.RadiusX + 0.5 * currentSizeIncrease));
                    int scaleRadiusY = (int)(scale * (particleImage.RadiusY + 0.5 * currentSizeIncrease));
                    if (scaleRadiusX > 0 && scaleRadiusY > 0)
                    {
                        TRect rectToDrawInto = new TRect((double)(posOnScreenX - scaleRadiusX), (double)(posOnScreenY - scaleRadiusY), 2 * scaleRadiusX, 2 * scaleRadiusY);
                        // Same size as the destination rectangle, taken from the scratch image's
                        // origin.
                        TRect rectSource = new TRect(0, 0, 2 * scaleRadiusX, 2 * scaleRadiusY);
                        int width = 2 * scaleRadiusX;
                        int height = 2 * scaleRadiusY;

                        // Holds degrees: elapsed seconds times degrees per second. It is converted
                        // to radians for the rotation matrix and passed unchanged to DrawImage.
                        // Example: 2 s at 45 degrees per second gives 90, which becomes PI/2.
                        float angularSpeedInRadian = timelength * particleImage.AngularSpeedInDegreesBySecond;
                        // The scratch image is shared by every particle of the system, so
                        // GetMemory here and ReleaseMemory at the end bracket its use for this one
                        // particle.
                        image.GetMemory(width, height);
                        TMatrix2D_F matrix2D;
                        if (angularSpeedInRadian == 0)
                        {
                            // Each factor is bitmap size over destination size. Example: a bitmap
                            // 64 pixels wide drawn 32 wide gives 2.
                            matrix2D = TMatrix2D_F.CreateScale(new TVector2D_F((float)m_BitmapCommon.Width / (float)width, (float)m_BitmapCommon.Height / (float)height));
                        }
                        else
                        {
                            // The rotation is about (scaleRadiusX, scaleRadiusY), the center of
                            // the destination-sized scratch image.
                            matrix2D = TMatrix2D_F.CreateRotateScale(new TVector2D_F((float)scaleRadiusX, (float)scaleRadiusY), (float)(angularSpeedInRadian * Math.PI / 180.0), new TVector2D_F((float)m_BitmapCommon.Width / (float)width, (float)m_BitmapCommon.Height / (float)height));
                        }
                        double transparencyPercent = 0;
                        if (BecomesTransparent)
                        {
                            // A fraction of the lifetime, from 0 toward 1, not scaled by 100.
                            transparencyPercent = (currentGameTime - particleImage.StartTime) / (particleImage.EndTime - particleImage.StartTime);
                        }
                        image.Render(m_BitmapCommon, matrix2D);
                        bitmapCommon.DrawImage(rectSource, rectToDrawInto, angularSpeedInRadian, image, transparencyPercent, BlendMode);

                        image.ReleaseMemory();
                    }
                }
            }
        }

        #endregion Methods
    }
}
