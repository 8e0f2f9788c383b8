/*
 * Places a mobile at an offset read from a unit's 2D vector property. Recalc reads the property,
 * turns its vector into a translation matrix relative to the parent, and watches the property's
 * WillBeKilledOnPropertyChanged object. When that object dies the offset is read again, and when
 * the unit dies the mobile kills itself, so the offset follows property changes for as long as the
 * unit lives.
 */
namespace Common.Unit
{
    using Common.Generic;

    public class TMobileOnUnitPropertyVector : Geom.TMobile, IOnKillableElementKilled
    {
        private TKillableRefWithEvent<TUnit> m_UnitRef;
        private TKillableRefWithEvent<TKillable> m_KillableRef;
        private TSuper m_ViewAsSuper;
        private TPropertyTypeVector2D m_PropertyTypeVector2D;
        private int m_ZIndex;

        public TMobileOnUnitPropertyVector(TUnit unit, TPropertyTypeVector2D propertyTypeVector2D, TSuper view, int zIndex)
        {
            m_ViewAsSuper = view;
            m_ZIndex = zIndex;
            m_PropertyTypeVector2D = propertyTypeVector2D;
            // The unit reference is created with this object as its listener, so the unit's death
            // arrives in OnKillableElementKilled.
            m_UnitRef = new TKillableRefWithEvent<TUnit>(this);
            m_UnitRef.Set(unit);

            Recalc();
        }

        private void Recalc()
        {
            // The property is cast to TPropertyVector2D, so the given property type must yield a
            // vector property on this unit.
            Unit.TProperty property = m_UnitRef.Get().FindProperty_IFP(m_PropertyTypeVector2D);
            Geom.TVector2D addedPosition = (property as TPropertyVector2D).Vector2DValue;

            Geom.TMatrix2D matrix = Common.Geom.TMatrix2D.CreateTranslate(addedPosition);
            MatrixLocalToParent = matrix;
            // A new reference is made on each pass and points at the marker object of the
            // property's current value; that object's death triggers the next Recalc.
            m_KillableRef = new TKillableRefWithEvent<TKillable>(this);
            m_KillableRef.Set(property.WillBeKilledOnPropertyChanged);
        }

        /// <summary>
        /// Unit is null here even though the mobile follows a unit; World and People still come
        /// from the unit while it lives.
        /// </summary>
        public override TUnit Unit
        {
            get
            {
                return null;
            }
        }

        public override Common.World.TWorld World
        {
            get
            {
                return m_UnitRef.Get() != null ? m_UnitRef.Get().World : null;
            }
        }

        public override TPeople People
        {
            get
            {
                return m_UnitRef.Get() != null ? m_UnitRef.Get().People : null;
            }
        }

        public override int ZIndex
        {
            get
            {
                return m_ZIndex;
            }
        }

        public override TSuper ViewAsSuper
        {
            get
            {
                return m_ViewAsSuper;
            }
        }

        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            if (Killed == false)
            {
                // Only the unit reference holds a TUnit, so any other killed element is the
                // property marker, which means the value changed.
                if (killable is TUnit)
                {
                    Kill();
                }
                else
                {
                    Recalc();
                }
            }
        }
    }
}
