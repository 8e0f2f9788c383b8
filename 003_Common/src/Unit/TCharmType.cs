/*
 * Base of configurable charm kinds: data fields for duration and FX, a hook run when a charm
 * starts on a master or slave-only unit, a factory that builds charms, and a query for the time a
 * charm has left.
 */
namespace Common.Unit
{
    public abstract class TCharmType : TSuper
    {
        /// <summary>
        /// 0 is infinite
        /// </summary>
        [ODX.ODX]
        [ODX.ODXConstraintIsDoublePositiveOrZero(Tip = "Charm duration, 0 is infinite.")]
        public double DurationInSeconds;

        [ODX.ODX]
        [ODX.ODXConstraintIsFXInfinite(Tip = "FX on charmed unit.")]
        public int FX;

        public abstract Interface.TInterfaceBuilder GetDoc(Avatar.IGetI18NValue getI18NValue);

        public abstract bool IsUseless(TUnit targetUnit);

        public TCharmType()
        {
        }

        public TCharmType(double durationInSeconds, int fx)
        {
            DurationInSeconds = durationInSeconds;
            FX = fx;
        }

        public virtual void ActionOnUnitOnMasterOrSlaveOnly(TCharm charm, TUnit unit)
        {
            // nothing
        }

        /// <summary>
        /// A charm already killed when its constructor returns is left out, so the returned list
        /// may be empty.
        /// </summary>
        public virtual TKillableList<TCharm> CreateCharmList(int id, TUnit unit, bool isFromCaracteristics, TUnit shooterUnitOrNull)
        {
            TKillableList<TCharm> killableList = new TKillableList<TCharm>();
            TCharm charm = new TCharm(this, id, unit, isFromCaracteristics, shooterUnitOrNull);
            if (charm.Killed == false)
            {
                killableList.Add(charm);
            }
            return killableList;
        }

        public virtual bool IsRunning(TCharm charm, out double remainingTimeOrZeroForInfinite)
        {
            if ((object)charm.CharmType == this)
            {
                // Time left is the duration minus the elapsed time, floored at zero: duration 10,
                // start 100 and now 104 give 6. With duration 0 (infinite) the result is always 0,
                // matching the out parameter's meaning. A charm of another type gives false and 0.
                remainingTimeOrZeroForInfinite = System.Math.Max(0.0, DurationInSeconds - (charm.Unit.World.Scheduler.GameTimeInSeconds-charm.GameTimeStart));
                return true;
            }
            else
            {
                remainingTimeOrZeroForInfinite = 0.0;
                return false;
            }
        }
    }
}
