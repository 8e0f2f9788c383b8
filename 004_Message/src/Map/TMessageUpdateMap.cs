/*
 * Carries revised content for the existing map version named by IdMapVer. The content fields are
 * the same as for map creation: name, keywords, size, unit types, image version, pixel limit,
 * scenario type, flags, configuration, world command and three compressed byte arrays. The empty
 * constructor leaves every field at its default value. The typed constructor assigns each argument
 * to its field as is, so lists and arrays stay shared with the caller and no argument is checked.
 */
using Common.Generic;
using Message.Common;
using Common.World;
using Common.CommandScript;
using Common.Geom;
using Common.Protocol;
using Common.ODX;

namespace Message.Map
{
	public class TMessageUpdateMap : TMessage
	{
	    [ODX]
	    public int IdMapVer;

		[ODX]
		public string Name;

		[ODX]
		public string KeyWords;

		[ODX]
		public TVector2D Size;

		[ODX]
		public TList<TMsgStructInt> UsedUnitTypes;

    	[ODX]
        public int IdImageVer;

		[ODX]
		public int LimitPixel;

		[ODX]
		public bool IsValidated;

		[ODX]
		public int ScenarioTypeId;

		[ODX]
		public bool NeedsUnit;

		[ODX]
		public TMapConfiguration MapConfiguration;

		[ODX]
        public TWorldCommand WorldCommand;

	    [ODX]
		public byte[] CompressedSavedWorldMain;

		[ODX]
		public byte[] CompressedSavedWorldNeutral;

		[ODX]
		public byte[] CompressedMinimap;

		public TMessageUpdateMap()
		{
		}

		// Fully typed constructor
		public TMessageUpdateMap(int idMapVer, string name, string keyWords, bool needsUnit, TMapConfiguration mapConfiguration, TWorldCommand worldCommand, 
			TVector2D size, TList<TMsgStructInt> usedUnitTypes,
			int idImageVer, int limitPixel, int scenarioTypeId, bool isValidated,
			byte[] compressedSavedWorldMain, byte[] compressedSavedWorldNeutral, byte[] compressedMinimap) 
		{
			// IdMapVer is the one field that TMessageCreateNewMap lacks. The parameters are not in
			// field order (needsUnit comes before mapConfiguration, and size comes after
			// worldCommand), so positional callers must follow the signature.
			IdMapVer = idMapVer;
			Name = name;
			KeyWords = keyWords;
			MapConfiguration = mapConfiguration;
			NeedsUnit = needsUnit;
			
			Size = size;
			UsedUnitTypes = usedUnitTypes;
			IdImageVer = idImageVer;
			LimitPixel = limitPixel;

			ScenarioTypeId = scenarioTypeId;
			IsValidated = isValidated;

			WorldCommand = worldCommand;

			CompressedSavedWorldMain = compressedSavedWorldMain;
			CompressedSavedWorldNeutral = compressedSavedWorldNeutral;

			CompressedMinimap = compressedMinimap;
		} // TMessageUpdateMap
	} // TMessageUpdateMap
}
