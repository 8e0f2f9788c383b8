/*
 * Represents a placed object in a world that is bound either to a unit or directly to a world and,
 * optionally, a people. It kills itself when a referenced unit or world is killed, because the
 * killable references report to OnKillableElementKilled. World and people are resolved through the
 * unit first, so a unit-bound object follows its unit's world and people. Objects without a unit
 * are added to the world's client mobile list at construction.
 */
using System.Collections.Generic;
using Common.Base;
using Common.Geom;
using Common.ODX;
using Common.Unit;

namespace Common.World
{
    public class TMobileWorld : TMobile , IOnKillableElementKilled
    {
        #region members
        TPeople m_PeopleOrNull;
        TKillableRefWithEvent<TUnit> m_UnitRef;
        TKillableRefWithEvent<TWorld> m_WorldRef;
        int m_ZIndex;
        TSuper m_ViewAsSuper;
        #endregion

        #region properties
        public override TUnit Unit
        {
            get
            {
                if (m_UnitRef != null) { return m_UnitRef.Get(); }
                else { return null; }
            }
        }
        public override TWorld World
        {
            get
            {
                // Lookup order is the unit's world, then the people's world, then the directly
                // referenced world; the result is null only when none of these yields one.
                if (this.Unit != null) { return this.Unit.World; }
                else if (m_PeopleOrNull != null) { return m_PeopleOrNull.World; }
                else if (m_WorldRef != null) { return m_WorldRef.Get(); }
                else { return null; }
            }
        }
        public override TPeople People
        {
            get
            {
                // A unit, when its reference returns one, overrides the stored people.
                if (this.Unit != null) {return this.Unit.People; }
                else
                return m_PeopleOrNull;
            }
        }
        public override int ZIndex
        {
            get { return m_ZIndex; }
        }

        public override TSuper ViewAsSuper
        {
            get { return m_ViewAsSuper; }
        }
        #endregion

        #region constructor
        void CommonInit(bool horizontalSymetry, bool verticalSymetry, TWorld worldOrNull, TPeople peopleOrNull, TUnit unitOrNull, int zIndexOrZero, TSuper viewAsSuperOrNull)
        {
            // The world reference is always created, even for a null world; the unit reference
            // exists only when a unit is given, so m_UnitRef stays null otherwise.
            m_WorldRef = new TKillableRefWithEvent<TWorld>(this);
            m_WorldRef.Set(worldOrNull);
            m_PeopleOrNull = peopleOrNull;
            this.HorizontalSymetry = horizontalSymetry;
            this.VerticalSymetry = verticalSymetry;
            m_ZIndex = zIndexOrZero;
            m_ViewAsSuper = viewAsSuperOrNull;

            // Without a unit the world must not be null, because it is dereferenced to register
            // this object; every public constructor without a unit passes a world.
            if (unitOrNull != null)
            {
                m_UnitRef = new TKillableRefWithEvent<TUnit>(this);
                m_UnitRef.Set(unitOrNull);
            }
            else { worldOrNull.WorldClientData.MobileWorldList.Add(this); }
        }
        TMobileWorld(TMatrix2D matrix, bool horizontalSymetry, bool verticalSymetry, TWorld worldOrNull, TPeople peopleOrNull, TUnit unitOrNull, int zIndexOrZero, TSuper viewAsSuperOrNull)
        {
            CommonInit(horizontalSymetry, verticalSymetry, worldOrNull, peopleOrNull, unitOrNull, zIndexOrZero, viewAsSuperOrNull);
            this.MatrixLocalToParent = matrix;
        }

        public TMobileWorld(TMatrix2D matrix, bool horizontalSymetry, bool verticalSymetry, TWorld world)
            : this(matrix, horizontalSymetry, verticalSymetry, world, null, null, 0, null)
        {}

        public TMobileWorld(TMatrix2D matrix, TWorld world)
            : this(matrix, false, false, world, null, null, 0 , null)
        {}

        public TMobileWorld(TMatrix2D matrix, TWorld world, TPeople peopleOrNull, int zIndex, TSuper view)
            : this(matrix, false, false, world, peopleOrNull, null, zIndex , view)
        {}

        public TMobileWorld(TMatrix2D matrix, TUnit unit)
            : this(matrix,false,false,null,null,unit, 0, null )
        {}

        public TMobileWorld(TBoundingBox2D boundingBox, TWorld world)
        {
            CommonInit(false, false, world, null, null, 0, null);
            this.SetMatrixFromBoundingBox(boundingBox);
        }
        
        public TMobileWorld(TBoundingBox2D boundingBox, TUnit unit)
        {
            CommonInit(false, false, null, null, unit, 0, null);
            this.SetMatrixFromBoundingBox(boundingBox);
        }

        public void SetMatrixFromBoundingBox(TBoundingBox2D boundingBox)
        {
            // Combines a scale by the box extent with a translation to the box center; for
            // example, a box from (0,0) to (4,2) gives scale (4,2) and translation (2,1).
            TMatrix2D translate = TMatrix2D.CreateTranslate(boundingBox.Center);
            TMatrix2D scale = TMatrix2D.CreateScale(boundingBox.Max.Remove(boundingBox.Min));
            this.MatrixLocalToParent = translate.Multiply(scale);
        }

        #endregion

        #region methods
        /// <summary>
        /// Called by either reference when its target is killed; the Killed check prevents a second
        /// Kill if this object is already dead.
        /// </summary>
        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            if (!Killed)
            { Kill(); }
        }
        #endregion
    }
}
