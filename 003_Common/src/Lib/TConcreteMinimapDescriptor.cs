/*
 * Abstract base for minimap content that is bound to a TMinimapDescriptor through Init and returns
 * a colour for each cell. It keeps the id of the last people passed to SetPeople, so per-people
 * data is rebuilt only when that id changes.
 */
using Common.Geom;
using Common.Unit;
using Common.World;
using Common.Generic;

namespace Common.Lib
{
    /// <summary>
    /// Concrete descriptor of a minimap content
    /// </summary>
    public abstract class TConcreteMinimapDescriptor : TSuper
    {
        protected TMinimapDescriptor m_MinimapDescriptor;

        /// <summary>
        /// MinimapDescriptor
        /// </summary>
        public TMinimapDescriptor MinimapDescriptor
        {
            get
            {
                return m_MinimapDescriptor;
            }
        }

        /// <summary>
        /// Starts at 0, the int default. A first SetPeople call with a people whose Id is 0
        /// therefore does not call Recalculate.
        /// </summary>
        private int m_PeopleId;

        public TConcreteMinimapDescriptor()
        {
        }

        public abstract TColor GetColor(int x, int y, int width, int height);

        public abstract void Init(TMinimapDescriptor minimapDescriptor);

        public void SetPeople(TPeople people)
        {
            // Calling again with the same people id does nothing, so repeated calls per frame cost
            // one comparison.
            if (m_PeopleId != people.Id)
            {
                m_PeopleId = people.Id;
                Recalculate(people);
            }
        }

        protected abstract void Recalculate(TPeople people);
    }
}
