/*
 * Client-side resource loader that combines the shared lookup interfaces with loading, caching and
 * progress calls. Most getters take an id plus a callback object, return a cache element at once,
 * and the same callback type carries the id back. Dictionaries and the product list expose data
 * already received, while IsDuringLoading, the two progress methods and the map-progress pair
 * report how far loading has gone. Language dictionaries are requested with a code and hash and
 * report back through a plain Action. Map setup comes in two steps:
 * EnsureAllUnitTypeOfMapAreLoaded returns a bool, and EnsureAllUnitTypeOfMapAreCreated has its own
 * precondition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common;
using Common.Avatar;
using Common.Geom;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Common.World;
using Message;
using Message.Interface;
using Message.Unit;
using Common.Generic;
using Message.I18N;

namespace Client.Loader {

  public interface IRessourceLoaderClient : IRessourceLoader, IGetFXById, IGetUnitTypeById, IGetResourceById,
                                            IGetArtifactById, ILog, IGetI18NValue, IGetFX_IFP {

    void SendInitQueries();

    #region Business methods

    TDictionary<int, TResource> DicoIdToResource { get; }
    TDictionary<int, TMsgStructUnitTemplate> DicoUnitTemplateFromId { get; }
    TDictionary<int, TArtifactType> DicoIdToArtifactType { get; }
    TList<Message.Product.TMsgStructProduct> ProductList { get; }

    TDictionary<int, TAvatarStaticInfo> DicoIdToAvatarStaticInfo { get; }

    /// <summary>
    /// The two flags choose whether visual elements and sounds are counted in the check.
    /// </summary>
    bool IsDuringLoading(bool visualElementsLoadNeeded, bool soundsNeeded);
    void AskReSend();

    #endregion Business methods


    TAnimationCacheElement GetAnimationKeyList_IFP(int idAnimationVer, IOnAnimationLoaded onAnimationLoaded);

    TImageCacheElement GetImageDetail_IFP(int idImageVer, IOnImageDetailLoaded onImageDetailLoaded);
    /// <summary>
    /// The pixel limit is also a parameter of GetBitmapSizeIfAlreadyLoaded, so sizes are asked for
    /// per image version and per limit.
    /// </summary>
    void LoadImageList(TList<int> idList, Int32 limitPixelSize);
    bool GetBitmapSizeIfAlreadyLoaded(Int32 idImageVer, int limitPixelSize, out int pixelWidth, out int pixelHeight);

    TUnitTypeCacheElement GetUnitType_IFP(int idUnitTypeVer, IOnUnitTypeLoaded onUnitTypeLoaded);

    TMapCacheElement GetMap_IFP(int idMapVer, IOnMapLoaded onMapLoaded);

    TArtifact GetArtifact_IFP(int idArtifact, IOnArtifactLoaded onArtifactLoaded);
    ICollection<TArtifact> GetAllLoadedArtifact();

    bool EnsureAllUnitTypeOfMapAreLoaded(int idMapVer, TList<int> additionalUnitTypeVerIdList);

    // precondition : must be executed when all visual elements are loaded
    void EnsureAllUnitTypeOfMapAreCreated(int idMapVer, TList<int> additionalUnitTypeVerIdList);

    Message.Directory.TMessageGetDirectory GetDirectory_IFP(int idDirectory, int pageIndice, Message.Directory.TAssetFilter assetFilter, IOnDirectoryLoaded onDirectoryLoaded);
    void EmptyDirectoryCache(int idDirectory);

    /// <summary>
    /// Returns one double and hands back the loaded and total counts, whereas Progress returns a
    /// list of string and two ints per entry.
    /// </summary>
    double ProgressSynthetic(out int nbLoaded, out int nbTotal);
    TList<TTriplet<string, int, int>> Progress();

    void LoadI18NLangageDico(string code2, int i18nhash, Action onI18NDicoReceivedAction);
    TDictionary<int, TMsgLangage> DicoIdToLangage { get; }

    TSoundCacheElement GetOrCreateSound(int idSoundVer);

    string PrepareDebugText();

    void StartLoadMapProgress();
    double GetLoadMapProgress();
  }
}
