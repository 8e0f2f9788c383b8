/*
 * Abstract base for objects that keep a fixed TMobile and a bounding box that subclasses fill;
 * RecalcBoundingBox forwards to their VirtualRecalcBoundingBox, while projection, visibility,
 * rendering and removal are left to subclasses.
 */
namespace Common.Geom
{
	public abstract class TLeef : TSuper
	{
		public static int MASK;

		readonly TMobile m_Mobile;

		protected TBoundingBox2D m_BoundingBox;

		/// <summary>
		/// For performance issues, do not export this ctor.
		/// </summary>
		public TLeef(TMobile mobile)
			: base()
		{
			m_Mobile = mobile;
		}

		public TMobile Mobile
		{
			get
			{
				return m_Mobile;
			}
		}

		public TBoundingBox2D BoundingBox
		{
			get
			{
				return m_BoundingBox;
			}
		}

		/// <summary>
		/// Virtual so a subclass can wrap extra work around the recalculation; here it only calls
		/// the abstract hook.
		/// </summary>
		public virtual void RecalcBoundingBox()
		{
            VirtualRecalcBoundingBox();
		}

		public abstract void VirtualRecalcBoundingBox();

		public abstract void Remove();

		public abstract TSuper ViewAsSuper();

		public abstract void Project(TMatrix2D projectionMatrix, TMatrix2D_F projectionMatrixF);

		public abstract bool IsVisibleForPlayer();

		public abstract bool IsVolatile
		{
			get;
		}

		public abstract void Render();
	}
}
