/*
 * Per-unit property values of several kinds, each bound to its owning unit and a property type.
 * Scalar setters follow one sequence: ignore an unchanged value, log a command when the world is
 * logging, report the unit as updated, store the value, then run OnPropertyChanged.
 * OnPropertyChanged calls the type's callback and kills a one-shot watcher. Most Load methods go
 * through these setters, so restoring can log and notify; the unit list is filled directly.
 * Unit-valued kinds hold units through killable references that report kills back, and may kill
 * master units when the property dies.
 */
using System;
using Common.Unit;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Localization;
using Common.Interface;
using Common.CommandProtocol;

namespace Common.Unit
{
    /// <summary>
    /// Subclasses must provide Save, Load and GetDebugString. The unit and the type are fixed at
    /// construction.
    /// </summary>
    public abstract class TProperty : TKillable
    {
        private TUnit m_Unit;
        private TPropertyType m_PropertyType;
        /// <summary>
        /// One-shot watcher. It is created on the first read of WillBeKilledOnPropertyChanged and
        /// killed at the next change or when the property dies, so its holders learn about exactly
        /// one of those events.
        /// </summary>
        private TKillable m_WillBeKilledOnPropertyChanged;

        protected TUnit Unit
        {
            get
            {
                return m_Unit;
            }
        }

        protected TPropertyType PropertyType
        {
            get
            {
                return m_PropertyType;
            }
        }

        public TKillable WillBeKilledOnPropertyChanged
        {
            get
            {
                if (m_WillBeKilledOnPropertyChanged == null)
                {
                    m_WillBeKilledOnPropertyChanged = new TKillable();
                }
                return m_WillBeKilledOnPropertyChanged;
            }
        }

        // Save - Begin
        internal abstract TSaveProperty Save();
        // Save - End

        // Load - Begin
        internal abstract void Load(TSaveProperty saveProperty, TDictionary<int, TUnit> unitDico);
        // Load - End

        protected void OnPropertyChanged()
        {
            // The type-level callback receives the owning unit, not the property.
            if (PropertyType.OnPropertyChanged != null)
            {
                PropertyType.OnPropertyChanged.Invoke(m_Unit);
            }
            if (m_WillBeKilledOnPropertyChanged != null)
            {
                // The field is cleared before Kill. Code that reacts to that kill and reads
                // WillBeKilledOnPropertyChanged therefore gets a fresh watcher for the next change
                // instead of the dying one.
                TKillable willBeKilledOnPropertyChanged = m_WillBeKilledOnPropertyChanged;
                m_WillBeKilledOnPropertyChanged = null;
                willBeKilledOnPropertyChanged.Kill();
            }
        }

        protected override void OnKilled()
        {
            base.OnKilled();
            // Anyone holding the watcher also sees it killed when the property itself dies.
            if (m_WillBeKilledOnPropertyChanged != null)
            {
                (m_WillBeKilledOnPropertyChanged as TKillable).Kill();
            }
        }

        /// <summary>
        /// No null checks are made here. The setters below dereference Unit.World, so a property
        /// needs a unit before any value is set.
        /// </summary>
        public TProperty(TUnit unit, TPropertyType propertyType)
        {
            m_PropertyType = propertyType;
            m_Unit = unit;
        }

        public abstract string GetDebugString();
    }

    public class TPropertyInt : TProperty
    {
        private int m_Int;

        public TPropertyInt(TUnit unit, TPropertyType propertyType)
            :base(unit, propertyType)
        {
            m_Int = 0;
        }

        public int IntValue
        {
            get
            {
                return m_Int;
            }
            set
            {
                // An equal value is a full no-op: no command, no update notice and no callback.
                if (value != m_Int)
                {
                    if (Unit.World.PrepareLog)
                    {
                        TCommandSetPropertyInt command = new TCommandSetPropertyInt();
                        command.UnitId = Unit.Id;
                        command.TargetInt = value;
                        // The command identifies the property by its position in the unit's
                        // PropertyList, so the property must be in that list.
                        command.PropertyIndice = Unit.PropertyList.IndexOf(this);
                        Unit.World.ActionLog.AddCommand(command);
                    }
                    // The world is notified before the field changes, and OnPropertyChanged runs
                    // after it.
                    Unit.World.OnUnitUpdated(Unit);
                    m_Int = value;
                    OnPropertyChanged();
                }
            }
        }

        // Save - Begin
        internal override TSaveProperty Save()
        {
            TSavePropertyInt savePropertyInt = new TSavePropertyInt();
            savePropertyInt.Fill(this);
            return savePropertyInt;
        }
        // Save - End

        // Load - Begin
        internal override void Load(TSaveProperty saveProperty, TDictionary<int, TUnit> unitDico)
        {
            // Goes through the setter, so restoring a value different from the current one logs a
            // command and fires the change callbacks.
            IntValue = (saveProperty as TSavePropertyInt).Int;
        }
        // Load - End

        public override string GetDebugString()
        {
            return PropertyType.ODXName() + ": " + IntValue;
        }
    }

    public class TPropertyDouble : TProperty
    {
        private double m_Double;

        public TPropertyDouble(TUnit unit, TPropertyType propertyType)
            :base(unit, propertyType)
        {
            // Starts at 0, so loading a saved 0 into a new property is a no-op.
            m_Double = 0;
        }

        public double DoubleValue
        {
            get
            {
                return m_Double;
            }
            set
            {
                // Uses plain != on doubles. NaN never equals itself, so assigning NaN counts as a
                // change every time, while 0.0 and -0.0 are treated as equal.
                if (value != m_Double)
                {
                    if (Unit.World.PrepareLog)
                    {
                        TCommandSetPropertyDouble command = new TCommandSetPropertyDouble();
                        command.UnitId = Unit.Id;
                        command.TargetDouble = value;
                        command.PropertyIndice = Unit.PropertyList.IndexOf(this);
                        Unit.World.ActionLog.AddCommand(command);
                    }
                    Unit.World.OnUnitUpdated(Unit);
                    m_Double = value;
                    OnPropertyChanged();
                }
            }
        }

        // Save - Begin
        internal override TSaveProperty Save()
        {
            TSavePropertyDouble savePropertyDouble = new TSavePropertyDouble();
            savePropertyDouble.Fill(this);
            return savePropertyDouble;
        }
        // Save - End

        // Load - Begin
        internal override void Load(TSaveProperty saveProperty, TDictionary<int, TUnit> unitDico)
        {
            DoubleValue = (saveProperty as TSavePropertyDouble).Double;
        }
        // Load - End

        public override string GetDebugString()
        {
            return PropertyType.ODXName() + ": " + DoubleValue;
        }
    }

    public class TPropertyVector2D : TProperty
    {
        private TVector2D m_Vector2D;

        public TPropertyVector2D(TUnit unit, TPropertyType propertyType)
            :base (unit, propertyType)
        {
            // Starts at (0, 0), so the first assignment of any other vector counts as a change.
            m_Vector2D = new TVector2D(0, 0);
        }

        public TVector2D Vector2DValue
        {
            get
            {
                return m_Vector2D;
            }
            set
            {
                // Changes are detected with TVector2D.IsEqual, not by reference.
                if (!value.IsEqual(m_Vector2D))
                {
                    if (Unit.World.PrepareLog)
                    {
                        TCommandSetPropertyVector2D command = new TCommandSetPropertyVector2D();
                        command.UnitId = Unit.Id;
                        command.TargetVector2D = value;
                        command.PropertyIndice = Unit.PropertyList.IndexOf(this);
                        Unit.World.ActionLog.AddCommand(command);
                    }
                    Unit.World.OnUnitUpdated(Unit);
                    m_Vector2D = value;
                    OnPropertyChanged();
                }
            }
        }

        // Save - Begin
        internal override TSaveProperty Save()
        {
            TSavePropertyVector2D savePropertyVector2D = new TSavePropertyVector2D();
            savePropertyVector2D.Fill(this);
            return savePropertyVector2D;
        }
        // Save - End

        // Load - Begin
        internal override void Load(TSaveProperty saveProperty, TDictionary<int, TUnit> unitDico)
        {
            Vector2DValue = (saveProperty as TSavePropertyVector2D).Vector2D;
        }
        // Load - End

        public override string GetDebugString()
        {
            return PropertyType.ODXName() + ": " + Vector2DValue.ToString();
        }
    }

    public class TPropertyUnit : TProperty, IOnKillableElementKilled
    {
        private TKillableRefWithEvent<TUnit> m_Unit;

        public TPropertyUnit(TUnit unit, TPropertyType propertyType)
            :base(unit, propertyType)
        {
            // This property is the listener, so OnKillableElementKilled runs when the held unit is
            // killed.
            m_Unit = new TKillableRefWithEvent<TUnit>(this);
        }

        protected override void OnKilled()
        {
            base.OnKilled();
            // Precondition: PropertyType is a TPropertyTypeUnit. Only a held master unit is
            // killed, and only when the type's flag is set.
            if ((PropertyType as TPropertyTypeUnit).KillUnitIfContainerUnitIsKilled)
            {
                if (m_Unit.Get() != null)
                {
                    if (m_Unit.Get().IsMaster)
                    {
                        m_Unit.Get().Kill();
                    }
                }
            }
        }

        public TUnit UnitValue
        {
            get
            {
                return m_Unit.Get();
            }
            set
            {
                // Units are compared by reference, so assigning the same unit again does nothing.
                if (m_Unit.Get() != value)
                {
                    if (Unit.World.PrepareLog)
                    {
                        TCommandSetPropertyUnit command = new TCommandSetPropertyUnit();
                        command.UnitId = Unit.Id;
                        // When clearing to null, TargetUnitId keeps the command's default value.
                        if (value != null)
                        {
                            command.TargetUnitId = value.Id;
                        }
                        command.PropertyIndice = Unit.PropertyList.IndexOf(this);
                        Unit.World.ActionLog.AddCommand(command);
                    }
                    Unit.World.OnUnitUpdated(Unit);
                    m_Unit.Set(value);
                    OnPropertyChanged();
                }
            }
        }

        // Save - Begin
        internal override TSaveProperty Save()
        {
            TSavePropertyUnit savePropertyUnit = new TSavePropertyUnit();
            savePropertyUnit.Fill(this);
            return savePropertyUnit;
        }
        // Save - End

        // Load - Begin
        internal override void Load(TSaveProperty saveProperty, TDictionary<int, TUnit> unitDico)
        {
            // A saved id of 0 means no unit. Any other id is resolved through unitDico, which must
            // already hold that unit.
            if ((saveProperty as TSavePropertyUnit).UnitId == 0)
            {
                UnitValue = null;
            }
            else
            {
                UnitValue = unitDico[(saveProperty as TSavePropertyUnit).UnitId];
            }
        }
        // Load - End

        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            // Skipped while this property, its unit or the world is already killed, so teardown
            // does not report updates.
            if (!Killed && !Unit.Killed && !Unit.World.Killed)
            {
                Unit.World.OnUnitUpdated(Unit);        
            }
        }

        public override string GetDebugString()
        {
            if (UnitValue != null)
            {
                return PropertyType.ODXName() + ": " + UnitValue.Log();
            }
            else
            {
                return PropertyType.ODXName() + ": NULL";
            }
        }
    }

    public class TPropertyUnitList : TProperty, IOnKillableElementKilled
    {
        private TKillableListWithEvent<TUnit> m_UnitList;

        public TPropertyUnitList(TUnit unit, TPropertyType propertyType)
            : base(unit, propertyType)
        {
            // This property listens to the list, so OnKillableElementKilled runs when a held unit
            // is killed.
            m_UnitList = new TKillableListWithEvent<TUnit>(this);
        }

        protected override void OnKilled()
        {
            base.OnKilled();
            // Precondition: PropertyType is a TPropertyTypeUnitList. With the flag off, held units
            // are left alive.
            if ((PropertyType as TPropertyTypeUnitList).KillUnitListIfContainerUnitIsKilled)
            {
                // Kills from the end of the list. The loop advances only if killing a unit shrinks
                // the list, and it stops at the first non-master unit, leaving that unit and those
                // before it.
                while (m_UnitList.Count > 0)
                {
                    TUnit unit = m_UnitList[m_UnitList.Count - 1];
                    if (unit.IsMaster)
                    {
                        unit.Kill();
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        public TList<TUnit> CopyOfList()
        {
            return m_UnitList.CopyOfList();
        }

        public void Add(TUnit unit)
        {
            if (Unit.World.PrepareLog)
            {
                TCommandAddToPropertyUnitList command = new TCommandAddToPropertyUnitList();
                command.UnitId = Unit.Id;
                command.TargetUnitId = unit.Id;
                // Here the property is located by its type's position in the unit type's
                // PropertyList, not by this instance's position in the unit's list.
                command.PropertyIndice = Unit.UnitType.PropertyList.IndexOf(PropertyType);
                Unit.World.ActionLog.AddCommand(command);
            }
            Unit.World.OnUnitUpdated(Unit);
            // Unlike the scalar setters, there is no unchanged-value check: each Add logs,
            // notifies and fires the callbacks.
            m_UnitList.Add(unit);
            OnPropertyChanged();
        }

        public void Remove(TUnit unit)
        {
            if (Unit.World.PrepareLog)
            {
                TCommandRemoveFromPropertyUnitList command = new TCommandRemoveFromPropertyUnitList();
                command.UnitId = Unit.Id;
                command.TargetUnitId = unit.Id;
                command.PropertyIndice = Unit.UnitType.PropertyList.IndexOf(PropertyType);
                Unit.World.ActionLog.AddCommand(command);
            }
            Unit.World.OnUnitUpdated(Unit);
            // Remove also runs the full sequence even if the unit was not in the list.
            m_UnitList.Remove(unit);
            OnPropertyChanged();
        }

        public int Count
        {
            get
            {
                return m_UnitList.Count;
            }
        }

        public TUnit FindFirstUnitOfUnitType_IFP(TUnitType unitType)
        {
            return THelperUnitList.FindFirstUnitOfUnitType_IFP(m_UnitList, unitType);
        }

        public string GetIdListAsString()
        {
            return THelperUnitList.GetIdListAsString(m_UnitList);
        }

        // Save - Begin
        internal override TSaveProperty Save()
        {
            TSavePropertyUnitList savePropertyUnitList = new TSavePropertyUnitList();
            savePropertyUnitList.Fill(this);
            return savePropertyUnitList;
        }
        // Save - End

        // Load - Begin
        internal override void Load(TSaveProperty saveProperty, TDictionary<int, TUnit> unitDico)
        {
            // Load fills m_UnitList directly instead of calling Add, so restoring neither logs
            // commands nor fires change callbacks. A null saved string gives an empty list.
            if ((saveProperty as TSavePropertyUnitList).SaveUnitList == null)
            {
                m_UnitList.Clear();
            }
            else
            {
                m_UnitList.Clear();
                // The saved form is comma-separated ids. For example, "12,7" becomes units 12 and
                // 7 in that order, each looked up in unitDico.
                string[] parts = (saveProperty as TSavePropertyUnitList).SaveUnitList.Split(new Char[] { ',' });
                int unitId;
                foreach (string part in parts)
                {
                    unitId = Convert.ToInt32(part);
                    m_UnitList.Add(unitDico[unitId]);
                }
            }
        }
        // Load - End    

        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            // Same guard as in TPropertyUnit: updates are reported only while the property, its
            // unit and the world are alive.
            if (!Killed && !Unit.Killed && !Unit.World.Killed)
            {
                Unit.World.OnUnitUpdated(Unit);
            }
        }

        public override string GetDebugString()
        {
            // Shows only the count, not the ids; GetIdListAsString gives the ids.
            return PropertyType.ODXName() + ": " + m_UnitList.Count;
        }
    }

    public class TPropertyIntList : TProperty
    {
        /// <summary>
        /// Starts at 0 and is only compared when the type manages versions.
        /// </summary>
        private int m_Version;
        private TList<int> m_IntList;

        public int Version
        {
            get
            {
                return m_Version;
            }
        }

        public TList<int> IntList
        {
            get
            {
                return m_IntList;
            }
        }

        public void SetIntList(TList<int> intList, int version)
        {
            // Accepted when the unit is master or slave-only, when the type does not manage
            // versions, or when the new version is at least the stored one. For example, a stored
            // 5 rejects version 4 but accepts 5 or 6. A rejected call changes nothing and logs
            // nothing.
            if (Unit.IsMaster || Unit.IsSlaveOnly || !(PropertyType as TPropertyTypeIntList).ManageVersion || version >= m_Version)
            {
                // There is no unchanged-value check, and the values are stored before logging. An
                // accepted call always logs, notifies and fires the callbacks.
                m_IntList = intList;
                m_Version = version;
                if (Unit.World.PrepareLog)
                {
                    TCommandSetPropertyIntList command = new TCommandSetPropertyIntList();
                    command.UnitId = Unit.Id;
                    // The command carries the list in string form plus the accepted version.
                    command.IntListAsString = THelperIntList.ConvertToString(m_IntList);
                    command.Version = version;
                    command.PropertyIndice = Unit.PropertyList.IndexOf(this);
                    Unit.World.ActionLog.AddCommand(command);
                }
                Unit.World.OnUnitUpdated(Unit);
                OnPropertyChanged();
            }
        }

        public TPropertyIntList(TUnit unit, TPropertyType propertyType)
            : base(unit, propertyType)
        {
            // The list stays null until the first accepted SetIntList.
            m_IntList = null;
        }

        protected override void OnKilled()
        {
            base.OnKilled();
        }

        // Save - Begin
        internal override TSaveProperty Save()
        {
            TSavePropertyIntList savePropertyIntList = new TSavePropertyIntList();
            savePropertyIntList.Fill(this);
            return savePropertyIntList;
        }
        // Save - End

        // Load - Begin
        internal override void Load(TSaveProperty saveProperty, TDictionary<int, TUnit> unitDico)
        {
            // Loading goes through the version check with the saved version.
            SetIntList(THelperIntList.ConvertToIntList((saveProperty as TSavePropertyIntList).IntListAsString), (saveProperty as TSavePropertyIntList).Version);
        }
        // Load - End

        public override string GetDebugString()
        {
            return PropertyType.ODXName() + ": " + THelperIntList.ConvertToString(m_IntList);
        }
    }

    public class TPropertyString : TProperty
    {
        private string m_String;

        public TPropertyString(TUnit unit, TPropertyType propertyType)
            : base(unit, propertyType)
        {
            m_String = null;
        }

        public string StringValue
        {
            get
            {
                return m_String;
            }
            set
            {
                // String != compares contents, so assigning an equal but distinct string is a
                // no-op. Null and any non-null value count as different.
                if (value != m_String)
                {
                    if (Unit.World.PrepareLog)
                    {
                        TCommandSetPropertyString command = new TCommandSetPropertyString();
                        command.UnitId = Unit.Id;
                        command.TargetString = value;
                        command.PropertyIndice = Unit.PropertyList.IndexOf(this);
                        Unit.World.ActionLog.AddCommand(command);
                    }
                    Unit.World.OnUnitUpdated(Unit);
                    m_String = value;
                    OnPropertyChanged();
                }
            }
        }

        // Save - Begin
        internal override TSaveProperty Save()
        {
            TSavePropertyString savePropertyString = new TSavePropertyString();
            savePropertyString.Fill(this);
            return savePropertyString;
        }
        // Save - End

        // Load - Begin
        internal override void Load(TSaveProperty saveProperty, TDictionary<int, TUnit> unitDico)
        {
            // A fresh property holds null, so loading a null string logs nothing and fires
            // nothing.
            StringValue = (saveProperty as TSavePropertyString).String;
        }
        // Load - End

        public override string GetDebugString()
        {
            return PropertyType.ODXName() + ": " + StringValue;
        }
    }

    public class TPropertyBool : TProperty
    {
        private bool m_Bool;

        public TPropertyBool(TUnit unit, TPropertyType propertyType)
            :base(unit, propertyType)
        {
            m_Bool = false;
        }

        public bool BoolValue
        {
            get
            {
                return m_Bool;
            }
            set
            {
                // Only a real flip logs and notifies; setting the same value again is a no-op.
                if (value != m_Bool)
                {
                    if (Unit.World.PrepareLog)
                    {
                        TCommandSetPropertyBool command = new TCommandSetPropertyBool();
                        command.UnitId = Unit.Id;
                        command.TargetBool = value;
                        command.PropertyIndice = Unit.PropertyList.IndexOf(this);
                        Unit.World.ActionLog.AddCommand(command);
                    }
                    Unit.World.OnUnitUpdated(Unit);
                    m_Bool = value;
                    OnPropertyChanged();
                }
            }
        }

        // Save - Begin
        internal override TSaveProperty Save()
        {
            TSavePropertyBool savePropertyBool = new TSavePropertyBool();
            savePropertyBool.Fill(this);
            return savePropertyBool;
        }
        // Save - End

        // Load - Begin
        internal override void Load(TSaveProperty saveProperty, TDictionary<int, TUnit> unitDico)
        {
            // Loading false into a fresh property is a no-op, because the default is already
            // false.
            BoolValue = (saveProperty as TSavePropertyBool).Bool;
        }
        // Load - End

        public override string GetDebugString()
        {
            return PropertyType.ODXName() + ": " + BoolValue;
        }
    }
}
