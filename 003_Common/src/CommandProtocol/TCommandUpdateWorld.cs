using Common.CommandBase;
using Common.ODX;
using Common.World;

namespace Common.CommandProtocol
{
    /// <summary>
    /// Carries the world's game time of the last active unit killed to the other worlds.
    /// </summary>
    public class TCommandUpdateWorld : TCommandAtomic
    {
        [ODX]
        public double GameTimeLastActiveUnitKilled;

        public TCommandUpdateWorld()
            : base()
        {
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            contextGetter.World.GameTimeLastActiveUnitKilled = GameTimeLastActiveUnitKilled;
        }
    }
}
