/*
 * Holds one map's cached data: its size, minimap, interface and scenario settings, and the saved
 * world kept as two compressed byte arrays, one main and one neutral. A live world is built only
 * on demand by DecompressSaveWorld, which hands both arrays to
 * TSaveWorld.DeserializeCompressedSplit.
 */
namespace Client.Loader {

	using Common.Base;
	using Common.Generic;
	using Common.World;
	using Common.Geom;
	using Common.Lib;
	using Common.Game;
	using Message.Map;
	using Message.Unit;
	using Message.Sound;
	using Message.Interface;
	using Message.Directory;
	using Common.CommandScript;
	using Client.Protocol;

public class TMapCacheElement : TCacheElement {

	public readonly byte[] CompressedMinimap;
	public readonly TVector2D Size;

	/// <summary>
	/// Sum of both compressed world array lengths, fixed in the constructor; for example 1200 and
	/// 300 bytes give 1500.
	/// </summary>
	public readonly int BinaryCompressedSize;

	private byte[] m_CompressedSavedWorldMain;
	private byte[] m_CompressedSavedWorldNeutral;

	public readonly int IdImageVer;
	public readonly int LimitPixelDefinition;
	public readonly TList<int> UnitTypeVerIdList;

	public readonly TScenarioType ScenarioType;
	public readonly TInterfaceType InterfaceType;
	public readonly bool NeedsUnit;
	public readonly TMapConfiguration MapConfiguration;

	public readonly TWorldCommand WorldCommand;

	public readonly bool IsValidated;

	/// <summary>
	/// Deserializes again on every call; the result is not kept.
	/// </summary>
	public TSaveWorld DecompressSaveWorld () {
		TSaveWorld saveWorld = TSaveWorld.DeserializeCompressedSplit(m_CompressedSavedWorldMain, m_CompressedSavedWorldNeutral);
		return saveWorld;
	}

	public TMapCacheElement (TVector2D size, byte[] compressedSavedWorldMain, byte[] compressedSavedWorldNeutral, byte[] compressedMinimap, int idImageVer, int limitPixelDefinition, TList<int> unitTypeVerIdList, int idVer, int id, int version, string name, string keyWords, int idUser, TScenarioType scenarioType, TInterfaceType interfaceType, bool needsUnit, TMapConfiguration mapConfiguration, TWorldCommand worldCommand, bool isValidated) : base (idVer, id, version, name, keyWords, idUser) {
		Size = size;
		m_CompressedSavedWorldMain = compressedSavedWorldMain;
		m_CompressedSavedWorldNeutral = compressedSavedWorldNeutral;
		CompressedMinimap = compressedMinimap;
		IdImageVer = idImageVer;
		LimitPixelDefinition = limitPixelDefinition;
		// The ids are copied into a new list, so later changes to the caller's list do not reach
		// this element.
		UnitTypeVerIdList = new TList<int>();
		UnitTypeVerIdList.AddRange(unitTypeVerIdList);
		ScenarioType = scenarioType;
		InterfaceType = interfaceType;
		NeedsUnit = needsUnit;
		MapConfiguration = mapConfiguration;
		WorldCommand = worldCommand;
		IsValidated = isValidated;

		// Both compressed arrays must be non-null here, or reading Length throws.
		BinaryCompressedSize = m_CompressedSavedWorldMain.Length + m_CompressedSavedWorldNeutral.Length;
	}
}

}
