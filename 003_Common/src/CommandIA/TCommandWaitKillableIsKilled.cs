/*
 * Non-atomic commands that wait, in the AI phase with no known schedule, until a chosen killable
 * is killed. Each subclass only chooses the killable: a fixed one, the unit's scanner-detection
 * killable, or the killable of one of the unit's properties. The runtime created for any of them
 * subscribes to that killable. When the killable dies, the runtime ends itself unless an optional
 * extra test fails; in that case it fetches the killable again and keeps waiting.
 */
using System;
using Common.CommandBase;
using Common.World;
using Common.RealTime;
using Common.Unit;

namespace Common.CommandIA
{
    public abstract class TCommandWaitKillableIsKilledBase : Common.CommandBase.TCommand
    {
        /// <summary>
        /// Optional extra test. When null, the first kill ends the wait; when set, it runs with the
        /// context from the last Run.
        /// </summary>
        public readonly Func<IContextGetter, bool> AdditionalTestToStopOrNull;

        public abstract TKillable GetKillable(IContextGetter contextGetter);

        public TCommandWaitKillableIsKilledBase()
        {
        }

        public TCommandWaitKillableIsKilledBase(Func<IContextGetter, bool> additionalTestToStop)
        {
            AdditionalTestToStopOrNull = additionalTestToStop;
        }

        public override TRuntimeCmd CreateRuntimeCmd()
        {
            return new TRuntimeCmdWaitKillableIsKilled(this);
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAI;
        }

        public override bool IsAtomic
        {
            get { return false; }
        }

        public override TTimeInterval GetScheduleData()
        {
            // Unknown interval: the wait ends on a kill event, not after a time.
            return TTimeInterval.CreateUnknown();
        }
    }

    public class TCommandWaitEnemyDetectedOnScanner : TCommandWaitKillableIsKilledBase
    {
        public TCommandWaitEnemyDetectedOnScanner()
        {

        }

        public override TKillable GetKillable(IContextGetter contextGetter)
        {
            return contextGetter.Unit.WillBeKilledOnEnemyDetectedOnScanner;
        }
    }

    public class TRuntimeCmdWaitKillableIsKilled : TRuntimeCmd, IOnKillableElementKilled
    {
        /// <summary>
        /// This runtime is the reference's listener, so OnKillableElementKilled runs when the
        /// referenced killable dies.
        /// </summary>
        TKillableRefWithEvent<TKillable> m_KillableRef;
        IContextGetter m_ContextGetter;

        public TRuntimeCmdWaitKillableIsKilled(TCommand command)
            : base(command)
        {
            m_KillableRef = new TKillableRefWithEvent<TKillable>(this);
        }

        public override void Run(IContextGetter contextGetter)
        {
            // The context is stored for the kill callback, which receives none and passes this one
            // to the extra test and to Run.
            m_ContextGetter = contextGetter;
            var killable = (Command as TCommandWaitKillableIsKilledBase).GetKillable(m_ContextGetter);
            m_KillableRef.Set(killable);
        }

        #region IOnKillableElementKilled Members

        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            var command = Command as Common.CommandIA.TCommandWaitKillableIsKilledBase;
            // A kill event that arrives after this runtime has ended does nothing.
            if (!this.Killed)
            {
                // A failed extra test re-runs Run, which asks the command for its killable again.
                // For the property and scanner variants, that value is read from the unit anew.
                if (command.AdditionalTestToStopOrNull == null || command.AdditionalTestToStopOrNull(m_ContextGetter))
                {
                    this.Kill();
                }
                else
                {
                    this.Run(m_ContextGetter);
                }
            }
        }

        #endregion
    }

    public class TCommandWaitKillableIsKilled : TCommandWaitKillableIsKilledBase
    {
        private TKillable m_Killable;
        public TCommandWaitKillableIsKilled(TKillable killable)
        {
            m_Killable = killable;
        }

        public TCommandWaitKillableIsKilled(TKillable killable, Func<IContextGetter, bool> additionalTestToStop)
            : base(additionalTestToStop)
        {
            m_Killable = killable;
        }

        public override TKillable GetKillable(IContextGetter contextGetter)
        {
            return m_Killable;
        }
    }

    public class TCommandWaitPropertyChange : TCommandWaitKillableIsKilledBase
    {
        public TPropertyType PropertyType;

        public TCommandWaitPropertyChange()
        {
        }

        public TCommandWaitPropertyChange(TPropertyType propertyType)
        {
            PropertyType = propertyType;
        }

        public TCommandWaitPropertyChange(TPropertyType propertyType, Func<IContextGetter, bool> additionalTestToStop)
            : base(additionalTestToStop)
        {
            PropertyType = propertyType;
        }

        public override TKillable GetKillable(IContextGetter contextGetter)
        {
            // FindProperty must return a property here, because its result is dereferenced
            // directly.
            var prop = contextGetter.Unit.FindProperty(PropertyType);
            return prop.WillBeKilledOnPropertyChanged;
        }
    }
}
