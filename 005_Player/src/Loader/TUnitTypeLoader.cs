/*
 * Specializes the generic id-keyed loader for unit types. It requests each unit type version with
 * TMessageGetUnitType, reports arrivals through IOnUnitTypeLoaded.OnUnitTypeLoaded, titles debug
 * output "UnitType", and writes the cached unit types into a data pack. Creating cache elements
 * and reading data packs back are left to subclasses.
 */
using System;
using System.Collections.Generic;
using Client;
using Message.Unit;
using Message.Directory;
using Common.Generic;
using Common.CommandBase;
using Common.ODX;
using Message.DataPack;
using Client.Loader;
using Common.World;
using Common.Interface;
using Common.Helper;

namespace Player.Loader
{
    public abstract class TUnitTypeLoader : TGenericLoader<TUnitTypeCacheElement,IOnUnitTypeLoaded,int>
    {
        public abstract TUnitTypeCacheElement CreateUnitTypeCacheElement(TMsgStructUnitTemplate msgStructUnitTemplate, TMessageGetUnitType messageGetUnitType, IRessourceLoaderClient ressourceLoaderClient);
        public abstract void LoadDataPack(TDataPack dataPack,TFXLoader fxLoader,IRessourceLoaderClient ressourceLoaderClient);

        public TUnitTypeLoader()
        {
        }

        protected override string GetDebugTitle() { return "UnitType"; }
        protected override void SendLoadMessage(int idVer,IOnMessageReceived onMessageReceived)
        {
            TMessageGetUnitType messageGetUnitType = new TMessageGetUnitType();
            messageGetUnitType.IdUnitTypeVer = idVer;
            // The receiver passed in gets the asynchronous reply for this unit type version.
            TStorageSingleton.GetSingleton().SendDataAsync(onMessageReceived, messageGetUnitType);
        }

        protected override void SendEvent(IOnUnitTypeLoaded onLoaded, int idVer)
        {
            onLoaded.OnUnitTypeLoaded(idVer);
        }

        /// <summary>
        /// Left empty, so a newly cached unit type needs no extra step here.
        /// </summary>
        protected override void AfterCacheInitialized(int idVer)
        {
        }

        internal void FillDataPack(TDataPack dataPack)
        {
            dataPack.UnitTypeList = new TList<TDataPackUnitType>();
            foreach (int idVer in m_Cache.Keys)
            {
                TDataPackUnitType unitTypeDataPack = new TDataPackUnitType();
                unitTypeDataPack.IdVer = idVer;
                unitTypeDataPack.Id = m_Cache[idVer].Id;
                unitTypeDataPack.Version = m_Cache[idVer].Version;
                unitTypeDataPack.IdUser = m_Cache[idVer].IdUser;
                unitTypeDataPack.Name = m_Cache[idVer].Name;
                unitTypeDataPack.KeyWords = m_Cache[idVer].KeyWords;
                // The pack gets a copy made by CloneAndReplaceNamedObjects rather than the cached
                // template data object.
                TUnitTemplateData unitTemplateData = TODX.GetSingleton().CloneAndReplaceNamedObjects<TUnitTemplateData>(m_Cache[idVer].UnitTemplateData);
                unitTypeDataPack.UnitTemplateData = unitTemplateData;
                unitTypeDataPack.UnitTemplate = m_Cache[idVer].UnitTemplate;
                unitTypeDataPack.I18NKey = m_Cache[idVer].I18NKey;
                TList<int> fxIdListAsListInt = new TList<int>();
                // Only the FX ids, the keys of DicoFXToTimeInterval, are written to the pack as a
                // binary int list, and their time intervals are not stored.
                fxIdListAsListInt.AddRange(m_Cache[idVer].DicoFXToTimeInterval.Keys);
                unitTypeDataPack.FXIdListAsBinary = THelperIntList.GetIntListAsBinary(fxIdListAsListInt);
                dataPack.UnitTypeList.Add(unitTypeDataPack);
            }
        }
    }
}
