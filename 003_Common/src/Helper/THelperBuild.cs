/*
 * Gets and sets a unit's build data through THelperProperty, with each accessor bound to one fixed
 * path under /CommonProperty/. The paths hold the build descriptor, two build counters, the rally
 * point, the build start time and a versioned int list. No state is kept here, since everything
 * lives in the unit's properties. The list's version is read along with the list and written back
 * by SetBuildList, and GetBuildListChangedEvent returns the killable that THelperProperty ties to
 * changes of that same property.
 */
using Common.Unit;
using Common.Avatar;
using Common.Generic;
using Common.Geom;
using Common.Base;

namespace Common.Helper
{
	public class THelperBuild : THelperProperty
	{
		/// <summary>
		/// Only the presence of the BuildDescriptor property is tested, and its value is not read.
		/// </summary>
		public static bool IsBuilder( TUnit unit )
		{
			return THelperProperty.DoesPropertyExists( unit, (TString)"/CommonProperty/BuildDescriptor" );
		}

		/// <summary>
		/// This overload throws away the property type that the full overload below reports.
		/// </summary>
		public static TBuildDescriptor GetBuildDescriptor( TUnit unit )
		{
			TPropertyType propertyType;

			return GetBuildDescriptor( unit, out propertyType );
		}

		public static TBuildDescriptor GetBuildDescriptor( TUnit unit, out TPropertyType propertyType )
		{
			return THelperProperty.GetPropertyObjectValue<TBuildDescriptor>( unit, (TString)"/CommonProperty/BuildDescriptor", out propertyType );
		}

		public static void SetBuildDescriptor( TUnit unit, TBuildDescriptor buildDescriptor )
		{
			THelperProperty.SetPropertyObjectValue( unit, (TString)"/CommonProperty/BuildDescriptor", buildDescriptor );
		}

		public static int GetNbBuildDone( TUnit unit )
		{
			return THelperProperty.GetPropertyIntValue( unit, (TString)"/CommonProperty/BuildDone" );
		}

		public static void SetNbBuildDone( TUnit unit, int currentBuild )
		{
			THelperProperty.SetPropertyIntValue( unit, (TString)"/CommonProperty/BuildDone", currentBuild );
		}

		/// <summary>
		/// CurrentBuild is a separate int property from BuildDone, and the two are read and written
		/// independently, so nothing here keeps them consistent.
		/// </summary>
		public static int GetCurrentBuild( TUnit unit )
		{
			return THelperProperty.GetPropertyIntValue( unit, (TString)"/CommonProperty/CurrentBuild" );
		}

		public static void SetCurrentBuild( TUnit unit, int currentBuild )
		{
			THelperProperty.SetPropertyIntValue( unit, (TString)"/CommonProperty/CurrentBuild", currentBuild );
		}

		public static TVector2D GetRallyPoint( TUnit unit )
		{
			return THelperProperty.GetPropertyVector2DValue( unit, (TString)"/CommonProperty/RallyPoint" );
		}

		public static void SetRallyPoint( TUnit unit, TVector2D rallyPoint )
		{
			THelperProperty.SetPropertyVector2DValue( unit, (TString)"/CommonProperty/RallyPoint", rallyPoint );
		}

		public static int GetRallyPointPropertyIndice( TUnit unit )
		{
			return THelperProperty.GetPropertyIndice( unit, (TString)"/CommonProperty/RallyPoint" );
		}

		/// <summary>
		/// The start date is stored as a double, in whatever time unit the caller passed to
		/// SetBuildStartDate.
		/// </summary>
		public static double GetBuildStartDate( TUnit unit )
		{
			return THelperProperty.GetPropertyDoubleValue( unit, (TString)"/CommonProperty/BuildStartDate" );
		}

		public static void SetBuildStartDate( TUnit unit, double gameTime )
		{
			THelperProperty.SetPropertyDoubleValue( unit, (TString)"/CommonProperty/BuildStartDate", gameTime );
		}

		public static TList<int> GetBuildList( TUnit unit, out int version, out TPropertyType propertyType )
		{
			TList<int> list = THelperProperty.GetPropertyIntListValue( unit, (TString)"/CommonProperty/BuildList", out version, out propertyType );

			return list;
		}

		public static TList<int> GetBuildList( TUnit unit, out int version )
		{
			TPropertyType propertyType;

			return GetBuildList( unit, out version, out propertyType );
		}

		/// <summary>
		/// Fetches the whole list only to return its version, then drops the list and the property
		/// type.
		/// </summary>
		public static int GetBuildListVersion( TUnit unit )
		{
			TPropertyType propertyType;
			int version;

			GetBuildList( unit, out version, out propertyType );

			return version;
		}

		public static int GetBuildListPropertyIndice( TUnit unit )
		{
			return THelperProperty.GetPropertyIndice( unit, (TString)"/CommonProperty/BuildList" );
		}

		/// <summary>
		/// The version is stored as given and nothing here increments or compares it, so callers
		/// must supply the new value themselves.
		/// </summary>
		public static void SetBuildList( TUnit unit, TList<int> list, int version )
		{
			THelperProperty.SetPropertyIntListValue( unit, (TString)"/CommonProperty/BuildList", list, version );
		}

		public static TKillable GetBuildListChangedEvent( TUnit unit )
		{
			return THelperProperty.GetChangedPropertyKillable( unit, (TString)"/CommonProperty/BuildList" );
		}
	}
}
