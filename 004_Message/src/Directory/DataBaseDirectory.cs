/*
 * Defines the directory entry that describes a stored asset, a filter that decides which entries
 * pass, and the messages for browsing, moving, publishing and updating assets. TAssetFilter is
 * built from an asset type code that uses the same numbers as the TMsgStructDirectoryItem
 * constants. Its Keep method tests an entry's type and published level and, for maps, also
 * validation, unit need and player count. TMessageGetUpdate turns the dependencies of any object
 * into per-kind update lists.
 */
using Common.CommandBase;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Common.World;
using Message.Common;
using Message.Directory;
using Message.Interface;
using Message.Unit;

namespace Message.Directory
{
    /// <summary>
    /// Type holds one of the constants below. TAssetFilter.Keep reads Type and PublishedLevel, plus
    /// the map-only fields IsValidatedMap, NeedsUnit and IdScenarioType.
    /// </summary>
    public class TMsgStructDirectoryItem : TSuper
    {
        public const int DIRECTORY = 0;
        public const int IMAGE = 1;
        public const int ANIMATION = 2;
        public const int FX = 3;
        public const int UNIT_TYPE = 4;
        public const int MAP = 5;
        public const int SOUND = 6;

        [ODX] public int Type;
        [ODX] public int Id;
        [ODX] public int IdVer;
        [ODX] public int Version;
        [ODX] public int IdUser;
        [ODX] public System.DateTime DateTime;

        [ODX] public string Name;
        [ODX] public string KeyWords;
        [ODX] public int IdImageVerIcon;
        [ODX] public int IdTemplate;
        [ODX] public bool IsValidatedMap;
        [ODX] public bool NeedsUnit;
        [ODX] public int IdScenarioType;
        [ODX] public TSaveTimeInterval SaveTimeInterval;

        [ODX] public int PublishedLevel;
        [ODX] public bool CanUserModifyIt;
        [ODX] public bool CanUserCopyIt;
        [ODX] public string Path;

        public TMsgStructDirectoryItem()
        {
        }

        /// <summary>
        /// Marks an item known only by IdVer: Id and Version are set to -1, and
        /// GenerateMessageIdVerIdVer passes those values along unchanged unless they are filled in
        /// later.
        /// </summary>
        public TMsgStructDirectoryItem(int idVer)
        {
            IdVer = idVer;
            Id = -1;
            Version = -1;
        }

        public TMessageIdVerIdVer GenerateMessageIdVerIdVer()
        {
            return new TMessageIdVerIdVer(Id, Version, IdVer, 0);
        }
    }

    /// <summary>
    /// The constructors set the flags and Keep reads them. KeepAll is set for type 0, but Keep
    /// never reads it, since type 0 also sets every individual flag that Keep tests.
    /// </summary>
    public class TAssetFilter : TSuper
    {
        [ODX] public bool KeepAll;
        [ODX] public bool KeepImage;
        [ODX] public bool KeepAnimation;
        [ODX] public bool KeepSound;
        [ODX] public bool KeepFX;
        [ODX] public bool KeepUnitType;
        [ODX] public bool KeepMap;
        
        [ODX] public bool AllowSearchInPublishedSpace;
        [ODX] public bool OnlyValidated;
        [ODX] public bool OnlyWithNoUnitNeeded;
        [ODX] public bool AllowSinglePlayer;
        [ODX] public bool AllowMultiPlayer;
        [ODX] public int MinPublishedLevel;

        public TAssetFilter()
        {
        }

        /// <summary>
        /// Both public constructors set the same fields in different argument orders. With this one
        /// the first int is the minimum published level and the type code comes third. The other
        /// takes the type code first, and an int as the second argument selects that other
        /// overload.
        /// </summary>
        public TAssetFilter(int minPublishedLevel, 
                            bool allowSearchInPublishedSpace, 
                            int assetTypeOrZero,
                            bool onlyValidated,
                            bool onlyWithNoUnitNeeded,
                            bool allowSinglePlayer,
                            bool allowMultiplayer)
            : this(assetTypeOrZero)
        {
            MinPublishedLevel = minPublishedLevel;
            OnlyValidated = onlyValidated;
            OnlyWithNoUnitNeeded = onlyWithNoUnitNeeded;

            AllowSearchInPublishedSpace = allowSearchInPublishedSpace;
            AllowSinglePlayer = allowSinglePlayer;
            AllowMultiPlayer = allowMultiplayer;
        }

        /// <summary>
        /// Turns a type code into Keep flags. 0 keeps every kind, and each of 1 to 6 keeps the one
        /// kind whose TMsgStructDirectoryItem constant has that value. Any other code leaves every
        /// flag false, so Keep rejects everything.
        /// </summary>
        TAssetFilter(int assetTypeOrZero)
        {
            switch (assetTypeOrZero)
            {
                case 0:
                    KeepAll = true;
                    KeepImage = true;
                    KeepAnimation = true;
                    KeepSound = true;
                    KeepFX = true;
                    KeepUnitType = true;
                    KeepMap = true;
                    break;
                case 1:
                    KeepImage = true;
                    break;
                case 2:
                    KeepAnimation = true;
                    break;
                case 6:
                    KeepSound = true;
                    break;
                case 3:
                    KeepFX = true;
                    break;
                case 4:
                    KeepUnitType = true;
                    break;
                case 5:
                    KeepMap = true;
                    break;
            }
        }

        /// <summary>
        /// onlyValidatedMaps feeds OnlyValidated, which Keep reads for maps only.
        /// </summary>
        public TAssetFilter(int assetTypeOrZero, int minPublishedLevel, bool onlyValidatedMaps, bool onlyWithNoUnitNeeded, bool allowSinglePlayer, bool allowMultiplayer, bool allowSearchInPublishedSpace)
            : this(assetTypeOrZero)
        {
            MinPublishedLevel = minPublishedLevel;
            OnlyValidated = onlyValidatedMaps;
            OnlyWithNoUnitNeeded = onlyWithNoUnitNeeded;
            AllowSearchInPublishedSpace = allowSearchInPublishedSpace;
            AllowSinglePlayer = allowSinglePlayer;
            AllowMultiPlayer = allowMultiplayer;
        }

        /// <summary>
        /// Passes an entry only if its type is enabled and its PublishedLevel is at least
        /// MinPublishedLevel; non-map entries pass at that point. DIRECTORY entries never pass,
        /// because no type test covers them. Maps must also be validated when OnlyValidated is set,
        /// need no unit when OnlyWithNoUnitNeeded is set, and have a scenario whose NbPlayerMax
        /// matches an allowed mode. The resource loader is dereferenced only for maps.
        /// </summary>
        public bool Keep(TMsgStructDirectoryItem msgAsset,
                         IRessourceLoader ressourceLoader)
        {
            if ((msgAsset.Type == TMsgStructDirectoryItem.IMAGE && KeepImage) ||
                (msgAsset.Type == TMsgStructDirectoryItem.ANIMATION && KeepAnimation) ||
                (msgAsset.Type == TMsgStructDirectoryItem.SOUND && KeepSound) ||
                (msgAsset.Type == TMsgStructDirectoryItem.FX && KeepFX) ||
                (msgAsset.Type == TMsgStructDirectoryItem.UNIT_TYPE && KeepUnitType) ||
                (msgAsset.Type == TMsgStructDirectoryItem.MAP && KeepMap))
            {
                // With MinPublishedLevel 2, an entry with PublishedLevel 2 or 3 passes this test
                // but one with PublishedLevel 1 does not.
                if (MinPublishedLevel <= msgAsset.PublishedLevel)
                {
                    if (msgAsset.Type == TMsgStructDirectoryItem.MAP)
                    {
                        if ((msgAsset.IsValidatedMap || !OnlyValidated) &&
                            (!msgAsset.NeedsUnit || !OnlyWithNoUnitNeeded))
                        {
                            var scenarioType = ressourceLoader.DicoIdToScenarioType[msgAsset.IdScenarioType];
                            var scenarioNbPlayerMax = scenarioType.NbPlayerMax();
                            // NbPlayerMax 1 counts as single player and anything above 1 as
                            // multiplayer. A map with a limit of 4 passes only when
                            // AllowMultiPlayer is set, and a limit of 0 or below never passes.
                            if (scenarioNbPlayerMax == 1 && AllowSinglePlayer)
                                return true;
                            if (scenarioNbPlayerMax > 1 && AllowMultiPlayer)
                                return true;
                        }
                    }
                    else
                        return true;
                }
            }
            return false;
        }
    }

    public class TMessageCreateDirectory : TMessage
    {
        [ODX] public int IdParent;
        [ODX] public string Name;
        [ODX] public int IdCreated;
    }

    public class TMessageDeleteDirectory : TMessage
    {
        [ODX] public int Id;        
    }

    public class TMessageFindAsset : TMessage
    {
        [ODX] public int AssetId;
        [ODX] public int AssetType;
        [ODX] public string Path;
        [ODX] public TMsgStructDirectoryItem MostRecent;
    }

    public class TMessageGetAssetDetail : TMessage
    {
        public override bool DoNotLog
        {
            get { return true; }
        }

        [ODX] public int Type;
        [ODX] public int IdVer;
        [ODX] public TMsgStructDirectoryItem MsgStructDirectoryItem;
    }

    public class TMessageGetAssetHistory : TMessage
    {
        [ODX] public int IdVer;
        [ODX] public int AssetType;
        [ODX] public TList<TMsgStructDirectoryItem> HistoryList;
    }

    public class TMessageGetDirectory : TMessage
    {
        /// <summary>
        /// This is a static field that is not readonly, so assigning it changes the value for every
        /// user in the process.
        /// </summary>
        public static int NB_ITEM_BY_PAGE = 20;

        //[[}}} Send
        [ODX] public int PageIndice;


        //}}}

        //[[{{{ Recv
        [ODX] public int Id;
        [ODX] public string Name;
        [ODX] public int ParentId;
        [ODX] public TList<TMsgStructDirectoryItem> ItemList;
        [ODX] public int TotalNb;
        [ODX] public TAssetFilter AssetFilter;
        //}}}
    }

    public class 
        TMessageGetUpdate : TMessage
    {
        [ODX] public int GUICookie;

        /// <summary>
        /// Each list stays null until its first positive id arrives, so a kind with nothing to send
        /// is null rather than empty, and readers must check for null before iterating.
        /// </summary>
        [ODX] public TList<TMsgStructUpdate> UpdateImageListOrNull;
        [ODX] public TList<TMsgStructUpdate> UpdateSoundListOrNull;
        [ODX] public TList<TMsgStructUpdate> UpdateAnimationListOrNull;
        [ODX] public TList<TMsgStructUpdate> UpdateFXListOrNull;
        [ODX] public TList<TMsgStructUpdate> UpdateUnitTypeListOrNull;
        [ODX] public TList<TMsgStructUpdate> UpdateMapListOrNull;

        public TMessageGetUpdate()
        {
        }

        /// <summary>
        /// Asks the type data of the object's runtime type for its dependency id lists and copies
        /// each positive id into the matching update list. Ids of 0 or below are dropped and
        /// repeats are kept, so [0, 12, -1, 12] yields two entries for 12. The misc image list is
        /// fetched but never read.
        /// </summary>
        public TMessageGetUpdate(TSuper super)
            : this()
        {
            var typeData = TODX.GetSingleton().GetTypeData(super.GetType());

            TList<int> miscImagesVerDependencies;
            TList<int> unitTypeVerDependencies;
            TList<int> fxsVerDependencies;
            TList<int> animationsVerDependencies;
            TList<int> imagesVerDependencies;
            TList<int> soundsVerDependencies;
            TList<int> scenariosVerDependencies;

            typeData.GetDependencies(super,
                out scenariosVerDependencies,
                out unitTypeVerDependencies,
                out fxsVerDependencies,
                out animationsVerDependencies,
                out imagesVerDependencies,
                out soundsVerDependencies,
                out miscImagesVerDependencies);

            foreach (var imageVer in imagesVerDependencies)
            {
                if (imageVer > 0)
                {
                    if (UpdateImageListOrNull == null)
                        UpdateImageListOrNull = new TList<TMsgStructUpdate>();
                    UpdateImageListOrNull.Add(new TMsgStructUpdate(imageVer));
                }
            }
            foreach (var animationVer in animationsVerDependencies)
            {
                if (animationVer > 0)
                {
                    if (UpdateAnimationListOrNull == null)
                        UpdateAnimationListOrNull = new TList<TMsgStructUpdate>();
                    UpdateAnimationListOrNull.Add(new TMsgStructUpdate(animationVer));
                }
            }
            foreach (var soundVer in soundsVerDependencies)
            {
                if (soundVer > 0)
                {
                    if (UpdateSoundListOrNull == null)
                        UpdateSoundListOrNull = new TList<TMsgStructUpdate>();
                    UpdateSoundListOrNull.Add(new TMsgStructUpdate(soundVer));
                }
            }
            foreach (var fxVer in fxsVerDependencies)
            {
                if (fxVer > 0)
                {
                    if (UpdateFXListOrNull == null)
                        UpdateFXListOrNull = new TList<TMsgStructUpdate>();
                    UpdateFXListOrNull.Add(new TMsgStructUpdate(fxVer));
                }
            }
            foreach (var unitTypeVer in unitTypeVerDependencies)
            {
                if (unitTypeVer > 0)
                {
                    if (UpdateUnitTypeListOrNull == null)
                        UpdateUnitTypeListOrNull = new TList<TMsgStructUpdate>();
                    UpdateUnitTypeListOrNull.Add(new TMsgStructUpdate(unitTypeVer));
                }
            }
            foreach (var mapVer in scenariosVerDependencies)
            {
                if (mapVer > 0)
                {
                    if (UpdateMapListOrNull == null)
                        UpdateMapListOrNull = new TList<TMsgStructUpdate>();
                    UpdateMapListOrNull.Add(new TMsgStructUpdate(mapVer));
                }
            }
        }
    }

    public class TMessageMoveAsset : TMessage
    {
        [ODX] public int IdVer;
        [ODX] public int AssetType;

        [ODX] public int NewParentDirectoryId;
        [ODX] public int OldParentDirectoryId;
    }

    public class TMessageMoveDirectory : TMessage
    {
        [ODX] public int Id;
        [ODX] public int NewParentId;
    }

    public class TMessagePublishAsset : TMessage
    {
        [ODX] public int IdVer;
        [ODX] public int AssetType;
        [ODX] public int PublishedLevel;
    }

    public class TMessageRenameDirectory : TMessage
    {
        [ODX] public int Id;
        [ODX] public string Name;
    }

    public class TMessageSearchInPublishedSpace : TMessage
    {
        [ODX] public TAssetFilter AssetFilter;
        [ODX] public string KeyWords;
        [ODX] public TList<TMsgStructDirectoryItem> ItemList;
    }
}
