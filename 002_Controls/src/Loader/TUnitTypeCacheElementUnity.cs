/*
 * Unit type cache entry that keeps the graphic class name from its unit template and makes sure a
 * fetched unit type has a graphic descriptor. GetOrCreateUnitType lets the base build or return
 * the type. Only when its common unit type has no descriptor yet does it create one. It looks up
 * the stored class name in the TODX type registry, or falls back to a plain TGraphicDescriptor
 * when that name is not registered. It then attaches the descriptor and initializes it with the
 * unit type.
 */
using Common;
using Common.CommandBase;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Common.Unit;

using Player;
using Player.UnitType;
using Player.Loader;
using Player.Helper;

using Message.Unit;

using Client.Loader;

using UnityEngine;

namespace Loader
{
	public class TUnitTypeCacheElementUnity : TUnitTypeCacheElement
	{
		private string  m_GraphicClassName;
		
				
		/// <summary>
		/// Builds the entry from a TMessageGetUnitType, passing true for both the isMaster and
		/// isOnClient flags. The class name comes from the message's own UnitTemplate, not from the
		/// msgStructUnitTemplate argument.
		/// </summary>
		public TUnitTypeCacheElementUnity( IRessourceLoaderClient ressourceLoaderClient, TMsgStructUnitTemplate msgStructUnitTemplate, TDictionary<int,TTimeInterval>  dicoFXToTimeInterval,  TMessageGetUnitType messageGetUnitType) : 
			base(ressourceLoaderClient, 
				true,
				true,
				messageGetUnitType.Data, 
				msgStructUnitTemplate,  
				dicoFXToTimeInterval,  
				messageGetUnitType.IdUnitTypeVer, 
				messageGetUnitType.IdUnitType, 
				messageGetUnitType.VersionUnitType, 
				messageGetUnitType.Name, 
				messageGetUnitType.KeyWords, 
				messageGetUnitType.IdUser, 
				messageGetUnitType.IdI18NKey)
		{
			m_GraphicClassName = messageGetUnitType.UnitTemplate.GraphicClassName;
		}
		
		/// <summary>
		/// Takes every base field separately; here the class name is read from
		/// msgStructUnitTemplate.
		/// </summary>
		public TUnitTypeCacheElementUnity( IRessourceLoaderClient ressourceLoaderClient, bool isMaster, bool isOnClient,
				TUnitTemplateData unitTemplateData, TMsgStructUnitTemplate msgStructUnitTemplate,  TDictionary<int,TTimeInterval>  dicoFXToTimeInterval,  
				int idVer, int id, int version, string name, string keyWords, 
				int idUser, int i18nKey):
			base( ressourceLoaderClient, isMaster,isOnClient,unitTemplateData, msgStructUnitTemplate,  dicoFXToTimeInterval,  idVer,  id, version, name, keyWords, idUser, i18nKey)
		{
			m_GraphicClassName = msgStructUnitTemplate.GraphicClassName;
		}
		
		override public TUnitType GetOrCreateUnitType()
		{
			TUnitType retUnitType = base.GetOrCreateUnitType();
			
			// If the base returns null, nothing is attached and null is returned.
			if ( retUnitType != null)
			{
				if ( THelperUnitType.CommonUnitTypeFromTemplate(retUnitType).GraphicDescriptor == null)
				{
					if ( TODX.GetSingleton().IsTypeRegistered( m_GraphicClassName))
					{
						TODXTypeData odxType = TODX.GetSingleton().GetTypeData(m_GraphicClassName);
						
						TGraphicDescriptor graphicDescriptor = odxType.CreateObject<TGraphicDescriptor>(true);
						THelperUnitType.CommonUnitTypeFromTemplate(retUnitType).InitGraphicDescriptor(graphicDescriptor);
						graphicDescriptor.Init(retUnitType);
					}
					else
					{
						// unknown so keep the default value 
						TGraphicDescriptor graphicDescriptor = new TGraphicDescriptor();
						THelperUnitType.CommonUnitTypeFromTemplate(retUnitType).InitGraphicDescriptor(graphicDescriptor);
						graphicDescriptor.Init(retUnitType);
						
					}
					
				}
			}
			return retUnitType;
		}
		
	}
}
