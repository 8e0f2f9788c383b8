/*
 * Atomic command that runs the base atomic step and then kills the stored killable. It skips the
 * kill when the killable is already killed, so repeated runs do nothing more.
 */
using Common.Unit;
using Common.World;
using Common.CommandBase;
using Common.Generic;

namespace Common.CommandIA
{
    public class TCommandKillKillable : TCommandAtomic
    {
        private TKillable m_Killable;
        public TCommandKillKillable(TKillable killable)
        {
            m_Killable = killable;
        }
        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            base.ExecuteAtomic(contextGetter);
            if (!m_Killable.Killed)
            {
                m_Killable.Kill();
            }
        }
    }
}
