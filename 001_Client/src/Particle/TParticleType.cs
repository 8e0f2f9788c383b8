/*
 * Abstract particle type. It creates particles of its kind, may prepare resources from a view
 * through Init_IFN, and draws its own particles, since each particle's Draw calls back into its
 * type.
 */
using Common;
using Common.Base;
using Common.Geom;
using Common.ODX;
using Client;
using Client.Bitmap;

using Client.View;

namespace Client.Particle
{
    public abstract class TParticleType : TSuper
    {
        #region Constructor

        public TParticleType()
        {
        }

        #endregion Constructor
        #region Methods

        public abstract TParticle CreateParticule_IFP(double startTime, float timeLength, float sizeIncreasePerSecond, TVector2D_F initialPosition, TVector2D_F initialSpeed, float angularSpeedInDegreesBySecond);
        public virtual void Init_IFN(TView view)
        {
        }
        public abstract void Draw(TParticle particle, TBitmapCommon bitmapCommon, TMatrix2D_F projectionMatrix, float scale, double currentGameTime, TImage image);

        #endregion Methods
    }
}
