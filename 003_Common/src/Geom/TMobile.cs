using Common.CommandBase;
using Common.Unit;
using Common.World;

namespace Common.Geom
{
    /// <summary>
    /// Position, orientation, scale and mirror flags of a displayed or simulated object, as a
    /// matrix relative to its parent mobile (or to the world when it has none). It is a command
    /// context: commands launched on it run on its own command manager, and its leef, its sons
    /// and its commands die with it.
    /// </summary>
    public class TMobile : TKillable, IContextGetter
    {
        TMobile m_ParentOrNull;
        /// <summary>
        /// For a son: whether the parent's rotation and scale apply to it (the translation always
        /// does).
        /// </summary>
        bool m_Rotate;
        bool m_Scale;
        TMatrix2D m_MatrixLocalToParent;
        TLeef m_LeefOrNull;
        TKillableList<TMobile> m_SonListOrNull;
        TCommandManager m_CommandManager;
        bool m_HorizontalSymetry;
        bool m_VerticalSymetry;

        /// <summary>
        /// Added to the parent's ZIndex to give a son's ZIndex.
        /// </summary>
        public int DeltaZIndex;

        public TMobile()
        {
            m_MatrixLocalToParent = TMatrix2D.CreateIdentity();
            m_Rotate = true;
            m_Scale = true;
        }

        #region IContextGetter Members
        /// <summary>
        /// A son answers with its parent's unit, world and people; a mobile without parent has
        /// none unless a subclass gives them.
        /// </summary>
        public virtual TUnit Unit
        {
            get { return m_ParentOrNull != null ? m_ParentOrNull.Unit : null; }
        }

        public virtual TWorld World
        {
            get { return m_ParentOrNull != null ? m_ParentOrNull.World : null; }
        }

        public TMobile Mobile
        {
            get { return this; }
        }

        public TLocalVariable LocalVariable
        {
            get { return null; }
        }

        public TCharm Charm
        {
            get { return null; }
        }
        #endregion

        public virtual TPeople People
        {
            get { return m_ParentOrNull != null ? m_ParentOrNull.People : null; }
        }

        /// <summary>
        /// The view that displays this mobile, as a TSuper since the view type lives in the client.
        /// </summary>
        public virtual TSuper ViewAsSuper
        {
            get { return m_ParentOrNull != null ? m_ParentOrNull.ViewAsSuper : null; }
        }

        /// <summary>
        /// Mirror flags; a son is mirrored when exactly one of itself and its parent is.
        /// </summary>
        public bool HorizontalSymetry
        {
            get { return m_ParentOrNull != null ? m_HorizontalSymetry != m_ParentOrNull.HorizontalSymetry : m_HorizontalSymetry; }
            set { m_HorizontalSymetry = value; }
        }

        public bool VerticalSymetry
        {
            get { return m_ParentOrNull != null ? m_VerticalSymetry != m_ParentOrNull.VerticalSymetry : m_VerticalSymetry; }
            set { m_VerticalSymetry = value; }
        }

        public virtual int ZIndex
        {
            get { return m_ParentOrNull != null ? m_ParentOrNull.ZIndex + DeltaZIndex : DeltaZIndex; }
        }

        public TCommandManager CommandManager
        {
            get
            {
                if (m_CommandManager == null)
                {
                    m_CommandManager = new TCommandManager();
                }
                return m_CommandManager;
            }
        }

        /// <summary>
        /// The item that draws this mobile. Setting a new one removes the previous one from its
        /// view and places the new one at the mobile.
        /// </summary>
        public TLeef LeefOrNull
        {
            get { return m_LeefOrNull; }
            set
            {
                if (m_LeefOrNull != null && m_LeefOrNull != value)
                {
                    m_LeefOrNull.Remove();
                }
                m_LeefOrNull = value;
                if (m_LeefOrNull != null)
                {
                    m_LeefOrNull.RecalcBoundingBox();
                }
            }
        }

        /// <summary>
        /// Setting it moves the leef and the sons with it.
        /// </summary>
        public TMatrix2D MatrixLocalToParent
        {
            get { return m_MatrixLocalToParent; }
            set
            {
                m_MatrixLocalToParent = value;
                OnMatrixLocalToWorldChanged();
            }
        }

        public TMatrix2D MatrixLocalToWorld
        {
            get
            {
                if (m_ParentOrNull == null)
                {
                    return m_MatrixLocalToParent;
                }
                TMatrix2D parentMatrix = m_ParentOrNull.MatrixLocalToWorld;
                if (!m_Rotate || !m_Scale)
                {
                    parentMatrix = TMatrix2D.CreateLocalToWorld(
                        parentMatrix.ExtractTranslate(),
                        m_Rotate ? parentMatrix.ExtractRotateAsVector() : new TVector2D(1, 0),
                        m_Scale ? parentMatrix.ExtractScaleVector() : new TVector2D(1, 1));
                }
                return parentMatrix.Multiply(m_MatrixLocalToParent);
            }
        }

        /// <summary>
        /// The unit square centred on the local origin, carried into the world.
        /// </summary>
        public TBoundingBox2D BoundingBoxWorld
        {
            get
            {
                return MatrixLocalToWorld.Multiply(new TBoundingBox2D(new TVector2D(-0.5, -0.5), new TVector2D(0.5, 0.5)));
            }
        }

        /// <summary>
        /// A new son placed at the origin of this mobile, taking its rotation and scale only when
        /// asked.
        /// </summary>
        public TMobile CreateSon(bool rotate, bool scale)
        {
            TMobile son = new TMobile();
            son.m_Rotate = rotate;
            son.m_Scale = scale;
            AddSon(son);
            return son;
        }

        /// <summary>
        /// A new son placed at the origin of this mobile, turning and scaling with it, drawn at
        /// the given ZIndex.
        /// </summary>
        public TMobile CreateSon(int zIndex)
        {
            TMobile son = new TMobileWithZIndex(zIndex);
            AddSon(son);
            return son;
        }

        /// <summary>
        /// From now on the son is placed relative to this mobile, takes its unit, world, people and
        /// view, and dies with it.
        /// </summary>
        public void AddSon(TMobile son)
        {
            son.m_ParentOrNull = this;
            if (m_SonListOrNull == null)
            {
                m_SonListOrNull = new TKillableList<TMobile>();
            }
            m_SonListOrNull.Add(son);
            son.OnMatrixLocalToWorldChanged();
        }

        public TRuntimeCmd LaunchCommand(TCommand command)
        {
            return CommandManager.LaunchCommand(command, this);
        }

        void OnMatrixLocalToWorldChanged()
        {
            if (m_LeefOrNull != null)
            {
                m_LeefOrNull.RecalcBoundingBox();
            }
            if (m_SonListOrNull != null)
            {
                foreach (TMobile son in m_SonListOrNull)
                {
                    son.OnMatrixLocalToWorldChanged();
                }
            }
        }

        /// <summary>
        /// Sons first, then the commands, then the leef leaves its view.
        /// </summary>
        protected override void OnKilled()
        {
            base.OnKilled();
            if (m_SonListOrNull != null)
            {
                m_SonListOrNull.KillAllElements();
            }
            if (m_CommandManager != null)
            {
                m_CommandManager.KillCommands();
            }
            if (m_LeefOrNull != null)
            {
                m_LeefOrNull.Remove();
            }
        }
    }
}
