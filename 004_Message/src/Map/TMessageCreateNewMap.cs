/*
 * Bundles the data needed to create a map: name, keywords, size, the used unit types, image
 * version, pixel limit, scenario type, the NeedsUnit and IsValidated flags, a configuration, a
 * world command, and compressed main, neutral and minimap byte arrays. The parameterless
 * constructor leaves every field null, zero or false. The full constructor assigns each argument
 * to the field of the same name with no checks. Because arrays and lists are assigned by
 * reference, they stay shared with the caller. The fields match TMessageUpdateMap except that this
 * class has no IdMapVer.
 */
using Common.Generic;
using Common.Geom;
using Message.Common;
using Common.World;
using Common.CommandScript;
using Common.Protocol;
using Common.ODX;

namespace Message.Map
{
	public class TMessageCreateNewMap : TMessage
	{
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

		public TMessageCreateNewMap()
		{
		}

		/// <summary>
		/// The parameters are not in field order (needsUnit, mapConfiguration and worldCommand come
		/// before size), so positional callers must follow this signature.
		/// </summary>
		public TMessageCreateNewMap(string name, string keyWords, bool needsUnit, TMapConfiguration mapConfiguration, TWorldCommand worldCommand, 
			TVector2D size, TList<TMsgStructInt> usedUnitTypes,
			int idImageVer, int limitPixel, int scenarioTypeId, bool isValidated,
			byte[] compressedSavedWorldMain, byte[] compressedSavedWorldNeutral, byte[] compressedMinimap)
		{
			Name = name;
		    KeyWords = keyWords;
		    NeedsUnit = needsUnit;
            MapConfiguration = mapConfiguration;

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
		} // TMessageCreateNewMap
	} // TMessageCreateNewMap
}
