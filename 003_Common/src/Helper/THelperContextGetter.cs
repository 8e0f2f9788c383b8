/*
 * Builds multi-line debug text for an IContextGetter. KILLED or ALIVE comes first, then the unit
 * type's class name, the unit state's ODX name and the mobile's class name, each written only when
 * its object is non-null.
 */
using System.Text;
using Common.World;

namespace Common.Helper
{
	public class THelperContextGetter
	{
		public static string GetDebugInfo( IContextGetter contextGetter )
		{
			// A null getter returns the literal NULL with no trailing newline, unlike the
			// AppendLine output below.
			if ( contextGetter == null ) return "NULL";

			StringBuilder builder = new StringBuilder();

			if ( contextGetter.Killed )
			{
				builder.AppendLine( "KILLED" );

				if ( contextGetter.Unit != null )
				{
					// This reports the runtime class of UnitType, not any per-unit identity.
					builder.AppendLine( "UNIT: " + contextGetter.Unit.UnitType.GetType().Name );

					if ( contextGetter.Unit.State != null )
					{
						builder.AppendLine( "UNIT STATE: " + contextGetter.Unit.State.StateType.ODXName() );
					}
				}

				if ( contextGetter.Mobile != null )
				{
					builder.AppendLine( "MOBILE: " + contextGetter.Mobile.GetType().Name );
				}
			}
			else
			{
				builder.AppendLine( "ALIVE" );

				if ( contextGetter.Unit != null )
				{
					builder.AppendLine( "UNIT: " + contextGetter.Unit.UnitType.GetType().Name );

					if ( contextGetter.Unit.State != null )
					{
						builder.AppendLine( "UNIT STATE: " + contextGetter.Unit.State.StateType.ODXName() );
					}
				}

				if ( contextGetter.Mobile != null )
				{
					builder.AppendLine( "MOBILE: " + contextGetter.Mobile.GetType().Name );
				}
			}

			return builder.ToString();
		}
	}
}
