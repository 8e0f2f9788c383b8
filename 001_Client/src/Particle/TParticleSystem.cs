/*
 * Simulates and draws a set of particles. Run advances every particle once per new game time. It
 * keeps the survivors in a second list and swaps the two lists, calls Remove on the expired
 * particles, and rebuilds the bounding box from the survivors' positions and radii. Draw clears
 * the target, lets each particle draw itself through its type using the shared scratch image, and
 * then applies the bitmap. The finalizer calls Remove on particles still alive, which returns
 * image particles to their pool.
 */
using System;
using Common;
using Common.Base;
using Common.Geom;
using Common.Generic;
using Client;
using Client.Bitmap;
using Client.View;

namespace Client.Particle
{
    public class TParticleSystem : TSuper, IParticleSystem
    {
        #region Attributes

        private TBoundingBox2D_F m_BoundingBox;
        /// <summary>
        /// m_List holds the live particles. m_List2 is empty between calls to Run and only collects
        /// survivors during one call.
        /// </summary>
        private TList<TParticle> m_List;
        private TList<TParticle> m_List2;

        public readonly int PixelGranularity;

        private double m_LastGameTimeRun;

        /// <summary>
        /// Scratch image shared by every particle's Draw call.
        /// </summary>
        private TImage m_Image;

        #endregion Attributes

        #region Accessors

        public TBoundingBox2D_F BoundingBox
        {
            get
            {
                return m_BoundingBox;
            }
        }

        public double LastGameTimeRun
        {
            get
            {
                return m_LastGameTimeRun;
            }
        }

        #endregion Accessors

        #region Constructor

        public TParticleSystem(int pixelGranularity)
        {
            m_List = new TList<TParticle>();
            m_List2 = new TList<TParticle>();
            PixelGranularity = pixelGranularity;
            m_Image = new TImage();
        }

        #endregion Constructor

        #region Methods

        public int Count
        {
            get
            {
                return m_List.Count;
            }
        }

        public void AddParticle(TParticle particle)
        {
            m_List.Add(particle);
        }
        public void Run(double time, TVector2D_F gravity)
        {
            // A time that is not later than the last run does nothing. Repeated calls for the same
            // frame therefore advance particles only once and keep the previous bounding box.
            if (time > m_LastGameTimeRun)
            {
                // The step is capped at 0.2 s. Example: last run 0 and time 5 give 0.2; last run 5
                // and time 5.05 give 0.05.
                float deltaTime = (float)Math.Min(time - m_LastGameTimeRun, 0.2);
                m_LastGameTimeRun = time;

                // Stays a null box when there are no particles or when none survive.
                m_BoundingBox = TBoundingBox2D_F.CreateNull();
                if (m_List.Count > 0)
                {
                    bool isFirst = true;
                    for (int loop = 0; loop < m_List.Count; ++loop)
                    {
                        TParticle particle = m_List[loop];
                        bool alive = particle.Run(time, deltaTime, gravity);
                        if (alive)
                        {
                            m_List2.Add(particle);
                            if (isFirst)
                            {
                                // The first survivor starts the box, so the null box is never
                                // grown.
                                m_BoundingBox = new TBoundingBox2D_F(particle.Position, particle.BoundingRadius);
                                isFirst = false;
                            }
                            else
                            {
                                m_BoundingBox = m_BoundingBox.Grow(new TBoundingBox2D_F(particle.Position, particle.BoundingRadius));
                            }
                        }
                        else
                        {
                            particle.Remove();
                        }
                    }
                    // Swap lists.
                    TList<TParticle> particleTmpList = m_List;
                    m_List = m_List2;
                    m_List2 = particleTmpList;
                    // The old list is emptied so that it can collect survivors on the next run.
                    m_List2.Clear();
                }
            }
        }
        ~TParticleSystem()
        {
            if (m_List.Count > 0)
            {
                for (int loop = 0; loop < m_List.Count; ++loop)
                {
                    TParticle particle = m_List[loop];
                    particle.Remove();
                }
            }
        }

        public void Draw(TBitmapCommon bitmapCommon,
                        TMatrix2D_F projectionMatrix)
        {
            // Cleared first because each call redraws every particle.
            bitmapCommon.Clear(TColor.Transparent);
            // One scale factor taken from the projection is shared by all particles to size their
            // radii.
            float scale = projectionMatrix.ExtractScale();
            for (int loop = 0; loop < m_List.Count; ++loop)
            {
                TParticle particle = m_List[loop];
                particle.Draw(bitmapCommon, projectionMatrix, scale, m_LastGameTimeRun, m_Image);
            }
            bitmapCommon.Apply();
        }
        #endregion Methods
    }
}
