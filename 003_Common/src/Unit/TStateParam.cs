/*
 * Parameters carried by a state: a target unit, a unit with an integer, a position, or all three.
 * Each kind saves itself to a matching TSaveStateParam, gives a debug string, reports its target
 * unit and decides whether a new parameter differs enough to restart the state. Units are held
 * through TKillableRef rather than as direct fields, and a null unit leaves the reference unset.
 */
using Common.Generic;
using Common.Geom;
using Common.Helper;

namespace Common.Unit
{
    public abstract class TStateParam : TSuper
    {
        internal abstract TSaveStateParam Save();
        public abstract string GetDebugString();
        /// <summary>
        /// Returns true when switching to the given parameter should restart the state. A parameter
        /// of another kind always counts as different.
        /// </summary>
        public abstract bool IsDifferentEnoughToRestartState(TStateParam stateParam);
        public abstract TUnit TargetUnitOrNull();
    }

    public class TStateParamUnit : TStateParam
    {
        private TKillableRef<TUnit> m_UnitRef;
        public TUnit Unit { get { return m_UnitRef.Get(); } }
        public TStateParamUnit(TUnit unit)
        {
            m_UnitRef = new TKillableRef<TUnit>();
            if (unit != null)
            {
                m_UnitRef.Set(unit);
            }
        }
        internal override TSaveStateParam Save()
        {
            TSaveStateParamUnit param = new TSaveStateParamUnit();
            // With no unit, UnitId keeps its default value.
            if (this.Unit != null)
            {
                param.UnitId = Unit.Id;
            }
            return param;
        }
        public override string GetDebugString() { return Unit != null ? Unit.Log() : "NULL"; }
        public override bool IsDifferentEnoughToRestartState(TStateParam stateParam)
        {
            // Does not restart only when the other parameter is also a unit parameter whose unit
            // compares equal with ==.
            return !( (stateParam is TStateParamUnit) && ((TStateParamUnit)stateParam).Unit == this.Unit);
        }
        public override TUnit TargetUnitOrNull() { return this.Unit; }
    }

    public class TStateParamUnitAndInt : TStateParam
    {
        private TKillableRef<TUnit> m_UnitRef;
        public TUnit Unit { get { return m_UnitRef.Get(); } }
        public readonly int IntValue;

        public TStateParamUnitAndInt(TUnit unit, int intValue)
        {
            m_UnitRef = new TKillableRef<TUnit>();
            if (unit != null)
            {
                m_UnitRef.Set(unit);
            }
            this.IntValue = intValue;
        }
        internal override TSaveStateParam Save()
        {
            TSaveStateParamUnitAndInt param = new TSaveStateParamUnitAndInt();
            if (this.Unit != null)
            {
                param.UnitId = Unit.Id;
                param.IntValue = this.IntValue;
            }
            return param;
        }
        public override string GetDebugString() { return IntValue + " " + (Unit != null ? Unit.Log() : "NULL"); }
        public override bool IsDifferentEnoughToRestartState(TStateParam stateParam)
        {
            // Both the unit and the integer must match to avoid a restart.
            return !( (stateParam is TStateParamUnitAndInt) && ((TStateParamUnitAndInt)stateParam).Unit == this.Unit && ((TStateParamUnitAndInt)stateParam).IntValue == this.IntValue);
        }
        public override TUnit TargetUnitOrNull() { return this.Unit; }
    }

    public class TStateParamPosition : TStateParam
    {
        private TVector2D m_Position;
        public TVector2D Position { get { return m_Position; } }
        public TStateParamPosition(TVector2D position)
        {
            m_Position = position;
        }
        internal override TSaveStateParam Save()
        {
            return new TSaveStateParamPosition() { Position = Position };
        }
        /// <summary>
        /// Moves the position in place. Later restart checks then measure from the new point.
        /// </summary>
        public void ChangePosition(TVector2D newPosition)
        {
            m_Position = newPosition;
            //attention: IsDifferentEnoughToRestartState
        }
        public override string GetDebugString() { return m_Position.ToDisplayableString(); }
        public override bool IsDifferentEnoughToRestartState(TStateParam stateParam)
        {
            // Squared distance above 4 means more than 2 apart. For (0,0) against (1,1) the value
            // is 2, so no restart; against (3,0) it is 9, so restart.
            return !(stateParam is TStateParamPosition) || THelperGeom.SquaredDistance2D(((TStateParamPosition)stateParam).Position, Position) > 4;
        }
        public override TUnit TargetUnitOrNull() { return null; }
    }

    public class TStateParamAll : TStateParam
    {
        private TKillableRef<TUnit> m_UnitRef;
        public TUnit Unit { get { return m_UnitRef.Get(); } }
        public readonly int IntValue;
        private TVector2D m_Position;
        public TVector2D Position { get { return m_Position; } }

        public TStateParamAll(TUnit unit, int intValue, TVector2D position)
        {
            m_UnitRef = new TKillableRef<TUnit>();
            if (unit != null)
            {
                m_UnitRef.Set(unit);
            }
            this.IntValue = intValue;
            m_Position = position;
        }
        /// <summary>
        /// The unit id is written only when a unit is present; the integer and position are always
        /// written.
        /// </summary>
        internal override TSaveStateParam Save()
        {
            TSaveStateParamAll param = new TSaveStateParamAll();
            if (this.Unit != null)
            {
                param.UnitId = Unit.Id;
            }
            param.IntValue = this.IntValue;
            param.Position = Position;
            return param;
        }
        public override string GetDebugString() { return IntValue + " " + (Unit != null ? Unit.Log() : "NULL") + " " + Position.ToDisplayableString(); }
        public override bool IsDifferentEnoughToRestartState(TStateParam stateParam)
        {
            // Restarts on a different kind, a move of more than 2, a different unit or a different
            // integer.
            return !(stateParam is TStateParamAll)
                || THelperGeom.SquaredDistance2D(((TStateParamAll)stateParam).Position, Position) > 4
                || ((TStateParamAll)stateParam).Unit != this.Unit
                || ((TStateParamAll)stateParam).IntValue != this.IntValue;
        }
        public override TUnit TargetUnitOrNull() { return this.Unit; }
    }
}
