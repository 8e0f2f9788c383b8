using System;
using System.Collections.Generic;
using System.Reflection;
using Common.Generic;
using Common.Helper;
using Common.Unit;
using Common.World;
using Common.Geom;
using Common.CommandBase;
using Common.Interface;

namespace Common.ODX
{
    /// <summary>
    /// An that constraints Int values.
    /// </summary>
    public abstract class ODXConstraintIntAttribute : ODXConstraintAttribute
    {
        /// <summary>
        /// True if value is OK.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract bool IsOk(int value, out string error);
    }

    /// <summary>
    /// An that constraints FX values.
    /// 
    /// Value 0 => No FX
    /// Value >0 => Servers's FX ids
    /// 
    /// No negative value is alowed.
    /// </summary>
    public abstract class ODXConstraintFXAttribute : ODXConstraintIntAttribute
    {
        /// <summary>
        /// True if FX content is OK.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract bool IsFXOk(TCommand command, out string error);
    }

    /// <summary>
    /// An that constraints Resource values.
    /// </summary>
    public abstract class ODXConstraintResourceAttribute : ODXConstraintIntAttribute
    {
        /// <summary>
        /// True if resource content is OK.
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract bool IsResourceOk(TResource resource, out string error);
    }

    /// <summary>
    /// An that constraints Int64 values.
    /// </summary>
    public abstract class ODXConstraintInt64Attribute : ODXConstraintAttribute
    {
        /// <summary>
        /// True if value is OK.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract bool IsOk(long value, out string error);
    }

    /// <summary>
    /// An that constraints Double values.
    /// </summary>
    public abstract class ODXConstraintDoubleAttribute : ODXConstraintAttribute
    {
        /// <summary>
        /// True if value is OK.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract bool IsOk(double value, out string error);
    }

    /// <summary>
    /// An that constraints String values.
    /// </summary>
    public abstract class ODXConstraintStringAttribute : ODXConstraintAttribute
    {
        /// <summary>
        /// When TRUE, designer can edit multiple lines.
        /// </summary>
        public bool IsMultiLine
        {
            // Affects editing only; IsOk receives just the string.
            get;
            set;
        }

        /// <summary>
        /// True if value is OK.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract bool IsOk(string value, out string error);
    }

    /// <summary>
    /// An that constraints Vector2D values.
    /// </summary>
    public abstract class ODXConstraintVector2DAttribute : ODXConstraintAttribute
    {
        /// <summary>
        /// True if value is OK.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract bool IsOk(TVector2D value, out string error);
    }

    /// <summary>
    /// An that constraints Color values.
    /// </summary>
    public abstract class ODXConstraintColorAttribute : ODXConstraintAttribute
    {
        /// <summary>
        /// True if value is OK.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract bool IsOk(TColor value, out string error);
    }

    /// <summary>
    /// An that constraints list values.
    /// </summary>
    public abstract class ODXConstraintListAttribute : ODXConstraintAttribute
    {
        /// <summary>
        /// True if value is OK.
        /// </summary>
        /// <param name="odx"></param>
        /// <param name="getFXByIdOrNull"></param>
        /// <param name="getResourceByIdOrNull"></param>
        /// <param name="worldOrNull"></param>
        /// <param name="list"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract bool IsOk(TODX odx, IGetFXById getFXByIdOrNull, IGetResourceById getResourceByIdOrNull, TWorld worldOrNull, System.Collections.IList list, out string error);
    }

    /// <summary>
    /// An that constraints Int list values.
    /// </summary>
    public abstract class ODXConstraintIntListAttribute : ODXConstraintAttribute
    {
        /// <summary>
        /// True if value is OK.
        /// </summary>
        /// <param name="odx"></param>
        /// <param name="worldOrNull"></param>
        /// <param name="list"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract bool IsOk(TODX odx, TWorld worldOrNull, TList<int> list, out string error);
    }

    /// <summary>
    /// An that constraints unit list values.
    /// </summary>
    public abstract class ODXConstraintUnitListAttribute : ODXConstraintIntListAttribute
    {
        /// <summary>
        /// Not Null.
        /// 
        /// An IUnitFilter - defines Unit criteria for this unit list.
        /// </summary>
        public Type UnitFilterType
        {
            // Must be set before UnitFilter is called, because it is read without a check; the
            // type needs a public parameterless constructor.
            get;
            set;
        }

        /// <summary>
        /// Built on the first UnitFilter call and kept for the life of this attribute instance.
        /// </summary>
        private IUnitFilter m_UnitFilter;

        /// <summary>
        /// Once the filter is built, every call returns the same object.
        /// </summary>
        public IUnitFilter UnitFilter()
        {
            if (m_UnitFilter == null)
            {
                // GetConstructor returns null when there is no public parameterless constructor,
                // and Invoke below then throws NullReferenceException.
                System.Reflection.ConstructorInfo c = UnitFilterType.GetConstructor(System.Type.EmptyTypes);
                // An empty argument array matches the parameterless constructor; an exception
                // inside it arrives wrapped in TargetInvocationException.
                object o = c.Invoke(new object[] { });
                // as yields null if the type does not implement IUnitFilter; that null is not
                // cached, so each call builds a new object and returns null again.
                m_UnitFilter = o as IUnitFilter;
            }
            return m_UnitFilter;
        }
    }

    /// <summary>
    /// An that constraints Unit value.
    /// </summary>
    public abstract class ODXConstraintIsUnitAttribute : ODXConstraintIntAttribute
    {
        private IUnitFilter m_UnitFilter;

        /// <summary>
        /// True if value is OK.
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract bool IsUnitOk(TUnit unit, out string error);

        /// <summary>
        /// UnitFilter reads it without a check, so it must be set and must name a type with a
        /// public parameterless constructor.
        /// </summary>
        public Type UnitFilterType
        {
            get;
            set;
        }

        /// <summary>
        /// Follows the same rules as the unit list attribute: built once, reused, and null whenever
        /// the type is not an IUnitFilter.
        /// </summary>
        public IUnitFilter UnitFilter()
        {
            if (m_UnitFilter == null)
            {
                // Reflection runs only on the first call, or on every call while the cast keeps
                // yielding null.
                System.Reflection.ConstructorInfo c = UnitFilterType.GetConstructor(System.Type.EmptyTypes);
                object o = c.Invoke(new object[] { });
                m_UnitFilter = o as IUnitFilter;
            }
            return m_UnitFilter;
        }
    }

    /// <summary>
    /// An that constraints People value.
    /// </summary>
    public abstract class ODXConstraintIsPeopleAttribute : ODXConstraintIntAttribute
    {
        /// <summary>
        /// True if value is OK.
        /// </summary>
        /// <param name="people"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract bool IsPeopleOk(TPeople people, out string error);
    }
}
