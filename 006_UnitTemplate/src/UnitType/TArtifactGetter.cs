using Common;
using Common.Unit;

namespace UnitTemplate.UnitType
{
    /// <summary>
    /// Chooses the artifact an artifact unit gives.
    /// </summary>
    public abstract class TArtifactGetter : TSuper
    {
        /// <summary>
        /// Id of the artifact to give; the avatar may be null.
        /// </summary>
        public abstract int GetArtifactId(TUnit avatarOrNull);
    }
}
