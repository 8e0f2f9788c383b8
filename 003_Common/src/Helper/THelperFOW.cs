/*
 * Creates a unit of the ODX type /UTV/FOW at a position, writes its /FOW/Time and /FOW/Radius
 * double properties, then calls Start. One path uses CreateUnit with facing (1,0), scale 1 and id
 * -1 and returns the unit. The other uses CreateUnitOnlyOnClient, sets position and scale
 * afterwards and returns nothing.
 */
using System.Linq;
using Common.Unit;

namespace Common.Helper
{
	public class THelperFOW
	{
		/// <summary>
		/// Both properties must exist on the type as TPropertyDouble; otherwise the lookup or the
		/// as-cast yields null and the assignment throws. The values are written before Start, so
		/// the unit already holds them when it starts.
		/// </summary>
		public static TUnit CreateFOWUnitOnMaster( Common.World.TWorld world, TPeople people, Common.Geom.TVector2D position, double timeOrZero, double radius )
		{
			// retrieve UnitType 
			TUnitType FOWType = Common.ODX.TODX.GetSingleton().ODXDatabase.GetObject<TUnitType>( (Common.Base.TString)"/UTV/FOW" );

			TUnit fowUnit = FOWType.CreateUnit( world, people, position, new Common.Geom.TVector2D( 1, 0 ), 1.0, -1 ); // -1 in parameter because it ID is not used

			// GetTime from property
			TPropertyType timePropertyType = Common.ODX.TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>( (Common.Base.TString)"/FOW/Time" );
			( fowUnit.FindProperty( timePropertyType ) as TPropertyDouble ).DoubleValue = timeOrZero;

			// GetRadius from property
			timePropertyType = Common.ODX.TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>( (Common.Base.TString)"/FOW/Radius" );
			( fowUnit.FindProperty( timePropertyType ) as TPropertyDouble ).DoubleValue = radius;

			// send unit to world
			fowUnit.Start();

			return fowUnit;
		}

		public static void CreateFOWUnitOnClient( Common.World.TWorld world, TPeople people, Common.Geom.TVector2D position, double timeOrZero, double radius )
		{
			// retrieve UnitType 
			TUnitType FOWType = Common.ODX.TODX.GetSingleton().ODXDatabase.GetObject<TUnitType>( (Common.Base.TString)"/UTV/FOW" );

			TUnit fowUnit = FOWType.CreateUnitOnlyOnClient( world, people );

			// Here the world is told of the unit before position, orientation and scale are
			// assigned, whereas on the master path CreateUnit takes them directly.
			fowUnit.World.OnUnitUpdated( fowUnit );

			fowUnit.SetPositionOrientation( position, new Common.Geom.TVector2D( 1, 0 ) );

			fowUnit.Scale = 1.0;

			// GetTime from property
			TPropertyType timePropertyType = Common.ODX.TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>( (Common.Base.TString)"/FOW/Time" );
			( fowUnit.FindProperty( timePropertyType ) as TPropertyDouble ).DoubleValue = timeOrZero;

			// GetRadius from property
			timePropertyType = Common.ODX.TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>( (Common.Base.TString)"/FOW/Radius" );
			( fowUnit.FindProperty( timePropertyType ) as TPropertyDouble ).DoubleValue = radius;

			// send unit to world
			fowUnit.Start();
		}
	}
}
