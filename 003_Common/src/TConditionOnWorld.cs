/*
 * Evaluates a condition against the context's world: the sealed context overload forwards to the
 * abstract world overload, so subclasses only implement the world check.
 */
using Common.Base;
using System. Text;
using Common. ODX ;
using Common. CommandBase;
using Common. Generic;

namespace Common. World
{
    public abstract class TConditionOnWorld : TCondition
    {
        #region members
        /// <summary>
        /// Result returned when the context's World is null, since the world overload is then not
        /// called.
        /// </summary>
        [ODXConstraintIsBoolean( Tip = "If context is not a world, this will be the result")]
        [ODX ]
        public bool ResultIfWorldIsNull;
        #endregion

        #region virtual methods
        public abstract bool IsTrue(TWorld world);
        #endregion

        #region methods
        sealed  public override bool IsTrue(IContextGetter contextGetter)
        {
            if (( contextGetter.World != null)) { return IsTrue(contextGetter.World) ; }
            else { return ResultIfWorldIsNull ; }
        }
        #endregion
    }
}
