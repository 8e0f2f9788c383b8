/*
 * Cache entry for a unit type that keeps the template data, its message form, the
 * FX-to-time-interval map and a resource loader, and builds the runtime unit type from them on
 * request.
 */
namespace Client.Loader {

	using Common.Base;
	using Common.Unit;
	using Common.Generic;
	using Common.CommandBase;
	using Message.Unit;
	using Message.Interface;

public abstract class TUnitTypeCacheElement : TCacheElement {

	TUnitTemplateData m_UnitTemplateData;
	public TUnitTemplateData UnitTemplateData {
		get {
			return  m_UnitTemplateData;
		}
	}

	/// <summary>
	/// Keyed by FX id and passed unchanged to GetOrCreateUnitType.
	/// </summary>
	TDictionary<int, TTimeInterval>	m_DicoFXToTimeInterval;
	public TDictionary<int, TTimeInterval> DicoFXToTimeInterval {
		get {
			return m_DicoFXToTimeInterval;
		}
	}

	IRessourceLoaderClient m_RessourceLoaderClient;
	bool m_IsMaster;
	bool m_IsOnClient;

	public readonly TMsgStructUnitTemplate	UnitTemplate;

	public readonly int 		I18NKey;

	public TUnitTypeCacheElement (IRessourceLoaderClient ressourceLoaderClient, bool isMaster, bool isOnClient, TUnitTemplateData unitTemplateData, TMsgStructUnitTemplate msgStructUnitTemplate, TDictionary<int, TTimeInterval> dicoFXToTimeInterval, int idVer, int id, int version, string name, string keyWords, int idUser, int i18nKey) : 
			base (idVer, id, version, name, keyWords, idUser) {
		I18NKey = i18nKey;
		m_RessourceLoaderClient = ressourceLoaderClient;
		m_IsMaster = isMaster;
		m_IsOnClient = isOnClient;
		m_UnitTemplateData = unitTemplateData;
		m_DicoFXToTimeInterval = dicoFXToTimeInterval;
		UnitTemplate = msgStructUnitTemplate;
	}

	/// <summary>
	/// Delegates to the template data with the loader, the client flag, the FX map and this entry's
	/// Id and IdVer, so TUnitTemplateData decides whether to create or reuse.
	/// </summary>
	public virtual TUnitType GetOrCreateUnitType () {
		TUnitType unitType = m_UnitTemplateData.GetOrCreateUnitType(m_RessourceLoaderClient, m_IsOnClient, m_IsOnClient, m_DicoFXToTimeInterval, this.Id, this.IdVer);
		return unitType;
	}

}

}
