/*
 * Computes a world position relative to a unit. The center variant returns the unit's own
 * position. The offset variant maps a local offset, bounded to ±3 on each axis, through the unit's
 * local-to-world matrix.
 */
using Common.Geom;
using Common.ODX;
using Common.CommandBase;
using Common.CommandIAClient;
using Common.Unit;

namespace UnitTemplate.Common
{
	[ODXDoc(Name="Center",Tip="No relative offset.")]
	public class TRelativePositionCenter : TRelativePosition
	{
		public TRelativePositionCenter()
			:base()
		{
			
		}
		
		public override TVector2D Calculate(TUnit unit)
		{
			return unit.Position2D;
		}
	}
	
	[ODXDoc(Name="2D Offset",Tip="2D relative offset from shooter.")]
	public class TRelativePosition2DOffset : TRelativePosition
	{
		[ODX]
		[ODXConstraintIsVector2DBorne(Tip="Local offset",MinX=-3,MaxX=3,MinY=-3,MaxY=3)]
		public TVector2D Offset;
		
		public TRelativePosition2DOffset()
			:base()
		{
			
		}
		
		public override TVector2D Calculate(TUnit unit)
		{
			// Building the matrix from position, orientation and scale makes the offset turn and
			// scale with the unit.
			TMatrix2D local2World = TMatrix2D.CreateLocalToWorld(unit.Position2D, unit.Orientation2D, unit.Scale);
			
			return local2World.Multiply(this.Offset);
		}
	}
}
