/*
 * Base state of one particle: a position and speed advanced under gravity, a lifetime from
 * StartTime to EndTime, and a bounding radius. The particle system uses that radius for its
 * bounding box, and particle types use it for screen culling. Subclasses fill the state through
 * the protected Init. The system calls Run each frame and calls Remove once the particle dies.
 * Drawing is delegated to the particle's type.
 */
using Common;
using Common.Base;
using Common.Geom;
using Common.ODX;
using Client.Bitmap;

namespace Client.Particle
{
    public class TParticle : TSuper
    {
        #region Attributes

        private TParticleType m_ParticleType;

        private TVector2D_F m_Position;
        private TVector2D_F m_Speed;
        private float m_AngularSpeedInDegreesBySecond;
        /// <summary>
        /// Radius of the particle at its largest; see Init.
        /// </summary>
        private float m_BoundingRadius;
        private float m_SizeIncreasePerSecond;

        private double m_StartTime;
        private double m_EndTime;

        #endregion Attributes

        #region Accessors

        public TParticleType ParticleType
        {
            get
            {
                return m_ParticleType;
            }
        }

        public TVector2D_F Position
        {
            get
            {
                return m_Position;
            }
        }
        public TVector2D_F Speed
        {
            get
            {
                return m_Speed;
            }
        }
        public float AngularSpeedInDegreesBySecond
        {
            get
            {
                return m_AngularSpeedInDegreesBySecond;
            }
        }
        public float BoundingRadius
        {
            get
            {
                return m_BoundingRadius;
            }
        }
        public float SizeIncreasePerSecond
        {
            get
            {
                return m_SizeIncreasePerSecond;
            }
        }
        public double StartTime
        {
            get
            {
                return m_StartTime;
            }
        }
        public double EndTime
        {
            get
            {
                return m_EndTime;
            }
        }

        #endregion Accessors

        #region Constructor

        public TParticle()
        {
        }

        #endregion Constructor

        #region Methods

        protected void Init(TParticleType particleType, double startTime, float timeLength, float sizeIncreasePerSecond, TVector2D_F initialPosition, TVector2D_F initialSpeed, float angularSpeedInDegreesBySecond, float startBoundingRadius)
        {
            m_ParticleType = particleType;
            m_Position = initialPosition;
            m_Speed = initialSpeed;
            m_AngularSpeedInDegreesBySecond = angularSpeedInDegreesBySecond;
            if (sizeIncreasePerSecond > 0)
            {
                // Drawing grows the radius by half the elapsed time times the rate, so this is the
                // radius at the end of the particle's life. Example: start 4, length 2 s and rate
                // 3 give 4 + 0.5 * 2 * 3 = 7.
                m_BoundingRadius = startBoundingRadius + (0.5f * timeLength * sizeIncreasePerSecond);
            }
            else
            {
                // A zero or negative rate never grows the particle, so the starting radius stays
                // the largest one.
                m_BoundingRadius = startBoundingRadius;
            }
            m_SizeIncreasePerSecond = sizeIncreasePerSecond;
            m_StartTime = startTime;
            m_EndTime = startTime + timeLength;
        }
        internal bool Run(double currentTime, float deltaTime, TVector2D_F gravity)
        {
            // An expired particle is not moved; false tells the system to drop it.
            if (currentTime >= EndTime)
            {
                return false;
            }
            // Speed is updated before position, so the move uses the new speed. Example: speed
            // (0,0), gravity (0,10) and delta 0.1 give speed (0,1) and a move of (0,0.1).
            m_Speed = m_Speed.Add(gravity.Multiply(deltaTime));
            m_Position = m_Position.Add(m_Speed.Multiply(deltaTime));
            return true;
        }
        internal void Draw(TBitmapCommon bitmapCommon, TMatrix2D_F projectionMatrix, float scale, double currentGameTime, TImage image)
        {
            ParticleType.Draw(this, bitmapCommon, projectionMatrix, scale, currentGameTime, image);
        }
        /// <summary>
        /// Called by the particle system when the particle expires or when the system is finalized;
        /// the base version does nothing.
        /// </summary>
        internal virtual void Remove()
        {
        }
        #endregion Methods
    }
}
