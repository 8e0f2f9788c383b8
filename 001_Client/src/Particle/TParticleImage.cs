/*
 * Particle drawn from an image, storing its horizontal and vertical radii. When removed, it goes
 * back into its TParticleTypeImage's pool so that a later CreateParticule_IFP can reuse it instead
 * of allocating a new one.
 */
using System;
using Common;
using Common.Base;
using Common.Geom;
using Common.ODX;
using Client;

namespace Client.Particle
{
    public class TParticleImage : TParticle
    {
        #region Attributes

        private double m_RadiusX;
        private double m_RadiusY;

        #endregion Attributes

        #region Accessors

        public double RadiusX
        {
            get
            {
                return m_RadiusX;
            }
        }
        public double RadiusY
        {
            get
            {
                return m_RadiusY;
            }
        }

        #endregion Accessors

        #region Constructor

        public TParticleImage()
        {
        }

        #endregion Constructor

        #region Methods

        public void Init(TParticleType particleType, double startTime, float timeLength, float sizeIncreasePerSecond, TVector2D_F initialPosition, TVector2D_F initialSpeed, float angularSpeedInDegreesBySecond, float radiusX, float radiusY)
        {
            // The larger radius becomes the starting bounding radius, so it covers both axes.
            Init(particleType, startTime, timeLength, sizeIncreasePerSecond, initialPosition, initialSpeed, angularSpeedInDegreesBySecond, Math.Max(radiusX, radiusY));
            m_RadiusX = radiusX;
            m_RadiusY = radiusY;
        }
        internal override void Remove()
        {
            base.Remove();
            // ParticleType must be a TParticleTypeImage; for any other type this cast gives null.
            TParticleTypeImage particleType = ParticleType as TParticleTypeImage;
            // Locked, as a particle system's finalizer calls this from the finalizer thread.
            lock (particleType.m_Cache)
            {
                particleType.m_Cache.Add(this);
            }
        }

        #endregion Methods
    }
}
