/*
 * A mobile attached directly to a unit, giving it a z-index and a view, and passing on the unit's
 * people, world and identity. The unit pushes each new placement through OnMatrixUpdated, which
 * sets the symmetry flags and rebuilds the local-to-parent matrix.
 */
namespace Common.Unit
{
    /// <summary>
    /// It contains a zoom,zindex,symetry position/orientation. 
    /// </summary>
    public class TMobileUnit : Geom.TMobileWithZIndex
    {
        private TUnit m_Unit;
        private TSuper m_ViewAsSuper;

        internal TMobileUnit(TUnit unit, int zIndex, TSuper view)
            : base(zIndex)
        {
            m_Unit = unit;
            m_ViewAsSuper = view;
        }

        public override TPeople People { get { return m_Unit.People; } }
        public override TUnit Unit { get { return m_Unit; } }
        public override Common.World.TWorld World { get { return m_Unit.World; } }
        public override TSuper ViewAsSuper { get { return m_ViewAsSuper; } }
        
        /// <summary>
        /// The size passed to the matrix is defaultSize scaled: size (2, 3) at scale 1.5 becomes
        /// (3, 4.5), combined with the position and orientation.
        /// </summary>
        internal void OnMatrixUpdated(Geom.TVector2D position2D, Geom.TVector2D orientation2D, double scale, bool horizontalSymetry, bool verticalSymetry, Geom.TVector2D defaultSize)
        {
            HorizontalSymetry = horizontalSymetry;
            VerticalSymetry = verticalSymetry;
            MatrixLocalToParent = Common.Geom.TMatrix2D.CreateLocalToWorld(position2D, orientation2D, defaultSize.Multiply(scale));
        }
    }
}
