/*
 * Particle drawn as an ellipse. On top of the base state it stores a color and two radii, which
 * TParticleTypeEllipse sets at creation and reads when drawing.
 */
using System;
using Common;
using Common.Base;
using Common.Geom;
using Common.ODX;
using Client;

namespace Client.Particle
{
    public class TParticleEllipse : TParticle
    {
        #region Attributes

        private TColor m_Color;
        private double m_RadiusX;
        private double m_RadiusY;

        #endregion Attributes

        #region Accessors

        public TColor Color
        {
            get
            {
                return m_Color;
            }
        }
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

        public TParticleEllipse()
        {
        }

        #endregion Constructor

        #region Methods

        public void Init(TParticleType particleType, double startTime, float timeLength, float sizeIncreasePerSecond, TVector2D_F initialPosition, TVector2D_F initialSpeed, float angularSpeedInDegreesBySecond, float radiusX, float radiusY, TColor color)
        {
            // The larger radius becomes the starting bounding radius, so the bounding circle
            // covers the whole ellipse. Example: radii 3 and 5 start the bound at 5.
            Init(particleType, startTime, timeLength, sizeIncreasePerSecond, initialPosition, initialSpeed, angularSpeedInDegreesBySecond, Math.Max(radiusX, radiusY));
            m_Color = color;
            m_RadiusX = radiusX;
            m_RadiusY = radiusY;
        }

        #endregion Methods
    }
}
