/*
 * Carries one stored map, identified by IdMapVer as well as Id and Version. It holds the author's
 * IdUser, the map content fields and three compressed byte arrays. It overrides DoNotLog to true
 * and declares its result cacheable.
 */
using Common.Generic;
using Message.Common;
using Common.World;
using Common.Geom;
using Common.CommandScript;
using Common.Protocol;
using Common.ODX;

namespace Message.Map
{
	public class TMessageGetMap : TMessage
	{
	    [ODX]
	    public int IdMapVer;

		[ODX]
		public int Id;

		[ODX]
		public int Version;

		[ODX]
		public string Name;

		[ODX]
		public string KeyWords;

		[ODX]
		public int IdUser;

		[ODX]
		public TVector2D Size;

		[ODX]
		public TList<TMsgStructInt> UsedUnitTypesIdVer;

		[ODX]
		public int IdImageVer;

		[ODX]
		public byte[] CompressedSavedWorldMain;

        [ODX]
		public byte[] CompressedSavedWorldNeutral;

		[ODX]
		public byte[] CompressedMinimap;

		[ODX]
		public int IdScenarioType;

		[ODX]
		public bool NeedsUnit;

		[ODX]
		public int LimitPixel;

		[ODX]
		public TMapConfiguration MapConfiguration;

		[ODX]
		public TWorldCommand WorldCommand;

		[ODX]
		public bool IsValidated;
		
		public override bool DoNotLog { get { return true; } }

		/// <summary>
		/// Always reports the result as cacheable; the expiry is 24 * 3600 = 86,400 seconds, which
		/// is one day.
		/// </summary>
		public override bool IsResultCacheable(out double nbSecondsBeforeExpiration)
		{
			nbSecondsBeforeExpiration = 24*3600.0;
			return true;
		}
	} // TMessageGetMap
}
