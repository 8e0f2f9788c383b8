using Common.Geom;

namespace Common.Lib
{
    /// <summary>
    /// Abstract color transformation
    /// </summary>
    public abstract class TAbstractColorTransform : TSuper
    {
        /// <summary>
        /// Declares no members of its own; subclasses supply the transformation.
        /// </summary>
        public TAbstractColorTransform()
        {
        }
    }
}
