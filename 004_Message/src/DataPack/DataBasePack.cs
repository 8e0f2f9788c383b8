/*
 * Holds asset data in typed lists and offers lookup, merging, sorting, splitting and
 * de-duplication over them. The lookup methods share six dictionaries keyed by IdVer. PrepareDico
 * builds all six together on the first lookup, so a call to any getter fills every one of them.
 * The merging constructor concatenates the lists of several packs, Sort orders images and sounds
 * by descending byte size, and Split deals images and sounds round-robin into smaller packs. The
 * element classes below carry the fields each list entry holds. Sounds have a list but no lookup
 * dictionary.
 */
using System.Collections.Generic;
using Common;
using Common.CommandBase;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Common.World;
using Message.Animation;
using Message.Common;
using Message.Directory;
using Message.FX;
using Message.Interface;
using Message.Unit;

namespace Message.DataPack
{
    /// <summary>
    /// Acts as its own comparer for images and for sounds, which lets Sort pass this instance
    /// straight to TList.Sort.
    /// </summary>
    public class TDataPack : TSuper,
                             IComparer<TDataPackImage>,
                             IComparer<TDataPackSound>
    {
        [ODX]
        public TList<TDataPackImage> ImageList;

        [ODX]
        public TList<TDataPackImage> MinimapList;

        [ODX]
        public TList<TDataPackSound> SoundList;

        [ODX]
        public TList<TDataPackImageDetail> ImageDetailList;

        [ODX]
        public TList<TDataPackAnimation> AnimationList;

        [ODX]
        public TList<TDataPackFX> FXList;

        [ODX]
        public TList<TDataPackUnitType> UnitTypeList;

        /// <summary>
        /// These lookup caches are built from the lists and stay null until the first lookup or
        /// RemoveDoblons. They are not refreshed when the lists change afterwards, so items added
        /// later are missing from lookups until PrepareDico runs again.
        /// </summary>
        TDictionary<int, TDataPackImage> m_DicoImage;
        TDictionary<int, TDataPackImageDetail> m_DicoImageDetail;
        TDictionary<int, TDataPackImage> m_DicoMinimap;
        TDictionary<int, TDataPackAnimation> m_DicoAnimation;
        TDictionary<int, TDataPackFX> m_DicoFX;
        TDictionary<int, TDataPackUnitType> m_DicoUnitType;

        public TDataPack()
        {
        }

        /// <summary>
        /// Rebuilds all six caches from scratch, each keyed by the item's IdVer, so an IdVer maps
        /// to a single entry even when a list holds it more than once. A null list yields an empty
        /// cache rather than a null one, which keeps the getters from calling this again on every
        /// lookup.
        /// </summary>
        void PrepareDico()
        {
            m_DicoImage = new TDictionary<int, TDataPackImage>();
            if (ImageList != null)
                foreach (var dataPackImage in ImageList)
                    m_DicoImage[dataPackImage.IdVer] = dataPackImage;

            m_DicoMinimap = new TDictionary<int, TDataPackImage>();
            if (MinimapList != null)
                foreach (var dataPackImage in MinimapList)
                    m_DicoMinimap[dataPackImage.IdVer] = dataPackImage;

            m_DicoImageDetail = new TDictionary<int, TDataPackImageDetail>();
            if (ImageDetailList != null)
                foreach (var dataPackImageDetail in ImageDetailList)
                    m_DicoImageDetail[dataPackImageDetail.IdVer] = dataPackImageDetail;

            m_DicoAnimation = new TDictionary<int, TDataPackAnimation>();
            if (AnimationList != null)
                foreach (var dataPackAnimation in AnimationList)
                    m_DicoAnimation[dataPackAnimation.IdVer] = dataPackAnimation;

            m_DicoFX = new TDictionary<int, TDataPackFX>();
            if (FXList != null)
                foreach (var dataPackFX in FXList)
                    m_DicoFX[dataPackFX.IdVer] = dataPackFX;

            m_DicoUnitType = new TDictionary<int, TDataPackUnitType>();
            if (UnitTypeList != null)
                foreach (var dataPackUnitType in UnitTypeList)
                    m_DicoUnitType[dataPackUnitType.IdVer] = dataPackUnitType;
        }

        /// <summary>
        /// Each getter tests only its own cache for null, but PrepareDico fills all six at once, so
        /// the first lookup of any kind pays the build cost for every kind.
        /// </summary>
        public TDataPackImage GetImageById(int id)
        {
            if (m_DicoImage == null)
                PrepareDico();
            return m_DicoImage[id];
        }

        public TDataPackImage GetMinimapById(int id)
        {
            if (m_DicoMinimap == null)
                PrepareDico();
            return m_DicoMinimap[id];
        }

        public TDataPackImageDetail GetImageDetailById(int id)
        {
            if (m_DicoImageDetail == null)
                PrepareDico();
            return m_DicoImageDetail[id];
        }

        public TDataPackAnimation GetAnimationById(int id)
        {
            if (m_DicoAnimation == null)
                PrepareDico();
            return m_DicoAnimation[id];
        }

        public TDataPackFX GetFXById(int id)
        {
            if (m_DicoFX == null)
                PrepareDico();
            return m_DicoFX[id];
        }
        
        public TDataPackUnitType GetUnitTypeById(int id)
        {
            if (m_DicoUnitType == null)
                PrepareDico();
            return m_DicoUnitType[id];
        }        

        /// <summary>
        /// Concatenates the lists of the given packs in argument order; a list here stays null
        /// unless at least one source pack has it non-null. The caches are left null, so the first
        /// lookup indexes the merged data.
        /// </summary>
        public TDataPack(params TDataPack[] packsToMerge)
        {
            // Items with the same IdVer from different packs are all kept here; RemoveDoblons is
            // what collapses them.
            foreach (var pack in packsToMerge)
            {
                if (pack.ImageList != null)
                {
                    if (ImageList == null)
                        ImageList = new TList<TDataPackImage>();
                    ImageList.AddRange(pack.ImageList);
                }
                if (pack.MinimapList != null)
                {
                    if (MinimapList == null)
                        MinimapList = new TList<TDataPackImage>();
                    MinimapList.AddRange(pack.MinimapList);
                }
                if (pack.SoundList != null)
                {
                    if (SoundList == null)
                        SoundList = new TList<TDataPackSound>();
                    SoundList.AddRange(pack.SoundList);
                }
                if (pack.ImageDetailList != null)
                {
                    if (ImageDetailList == null)
                        ImageDetailList = new TList<TDataPackImageDetail>();
                    ImageDetailList.AddRange(pack.ImageDetailList);
                }
                
                if (pack.AnimationList != null)
                {
                    if (AnimationList == null)
                        AnimationList = new TList<TDataPackAnimation>();
                    AnimationList.AddRange(pack.AnimationList);
                }
                if (pack.FXList != null)
                {
                    if (FXList == null)
                        FXList = new TList<TDataPackFX>();
                    FXList.AddRange(pack.FXList);
                }
                if (pack.UnitTypeList != null)
                {
                    if (UnitTypeList == null)
                        UnitTypeList = new TList<TDataPackUnitType>();
                    UnitTypeList.AddRange(pack.UnitTypeList);
                }
            }
        }

        /// <summary>
        /// Only ImageList and SoundList are reordered; minimaps and the other lists keep their
        /// order.
        /// </summary>
        public void Sort()
        {
            if (ImageList != null)
                ImageList.Sort(this);
            if (SoundList != null)
                SoundList.Sort(this);
        }

        /// <summary>
        /// Compares y against x, which puts longer BinaryData first: lengths 10, 30, 20 sort to 30,
        /// 20, 10.
        /// </summary>
        public int Compare(TDataPackImage x, TDataPackImage y)
        {
            return y.BinaryData.Length.CompareTo(x.BinaryData.Length);
        }

        public int Compare(TDataPackSound x, TDataPackSound y)
        {
            return y.BinaryData.Length.CompareTo(x.BinaryData.Length);
        }

        /// <summary>
        /// Always returns six packs in a fixed order. The first holds the minimap, image detail,
        /// animation, FX and unit type lists as the very same list objects. Then come three image
        /// packs, then two sound packs. The image and sound packs always get non-null lists, which
        /// stay empty when the source list is null.
        /// </summary>
        public TList<TDataPack> Split()
        {
            var l = new TList<TDataPack>();

            var pack = new TDataPack();
            pack.MinimapList = MinimapList;
            pack.ImageDetailList = ImageDetailList;

            pack.AnimationList = AnimationList;
            pack.FXList = FXList;

            pack.UnitTypeList = UnitTypeList;

            l.Add(pack);

            pack = new TDataPack();
            pack.ImageList = new TList<TDataPackImage>();
            var pack2 = new TDataPack();
            pack2.ImageList = new TList<TDataPackImage>();
            var pack3 = new TDataPack();
            pack3.ImageList = new TList<TDataPackImage>();

            // Deals images round-robin by index: with seven images, the first pack gets indices 0,
            // 3 and 6, the second 1 and 4, the third 2 and 5. After Sort, this puts the three
            // largest images in different packs.
            if (ImageList != null)
                for (var i = 0; i < ImageList.Count; i++)
                    if ((i % 3) == 0)
                        pack.ImageList.Add(ImageList[i]);
                    else if ((i % 3) == 1)
                        pack2.ImageList.Add(ImageList[i]);
                    else
                        pack3.ImageList.Add(ImageList[i]);

            l.Add(pack);
            l.Add(pack2);
            l.Add(pack3);

            pack = new TDataPack();
            pack.SoundList = new TList<TDataPackSound>();
            pack2 = new TDataPack();
            pack2.SoundList = new TList<TDataPackSound>();

            // Sounds alternate the same way across two packs, with even indices going to the first
            // and odd indices to the second.
            if (SoundList != null)
                for (var i = 0; i < SoundList.Count; i++)
                    if ((i%2) == 0)
                        pack.SoundList.Add(SoundList[i]);
                    else
                        pack2.SoundList.Add(SoundList[i]);

            l.Add(pack);
            l.Add(pack2);

            return l;
        }

        /// <summary>
        /// Rebuilds the caches and refills each indexed list from them, leaving one entry per
        /// IdVer. All six indexed lists must be non-null, since each is cleared without a check,
        /// and SoundList is not touched. The caches stay current afterwards because they were built
        /// from the same items the lists now hold.
        /// </summary>
        public void RemoveDoblons()
        {
            PrepareDico();
            ImageList.Clear();
            ImageList.AddRange(m_DicoImage.Values);
            ImageDetailList.Clear();
            ImageDetailList.AddRange(m_DicoImageDetail.Values);
            MinimapList.Clear();
            MinimapList.AddRange(m_DicoMinimap.Values);

            AnimationList.Clear();
            AnimationList.AddRange(m_DicoAnimation.Values);

            FXList.Clear();
            FXList.AddRange(m_DicoFX.Values);

            UnitTypeList.Clear();
            UnitTypeList.AddRange(m_DicoUnitType.Values);
        }
    }

    /// <summary>
    /// Common header for cached elements; IdVer is the key PrepareDico indexes the subclasses by.
    /// </summary>
    public class TDataPackCacheElement : TSuper
    {
        [ODX] public int IdVer;
        [ODX] public int Id;
        [ODX] public int Version;
        [ODX] public string Name;
        [ODX] public string KeyWords;
        [ODX] public int IdUser;
    }

    public class TDataPackAnimation : TDataPackCacheElement
    {
        [ODX] public TList<TMsgStructAnimationKey> SortedKeys;
        [ODX] public bool IsPingPong;
    }

    public class TDataPackFX : TDataPackCacheElement
    {
        [ODX] public TCommand Command;
        [ODX] public int IdImageVer;
    }

    public class TDataPackImageTransformed : TSuper
    {
        [ODX] public string TransformKey;
        [ODX] public byte[] BinaryData;
    }

    /// <summary>
    /// Not derived from TDataPackCacheElement but declares its own IdVer, which keys both the image
    /// and the minimap caches. Sort relies on BinaryData being set, because the comparer reads its
    /// Length.
    /// </summary>
    public class TDataPackImage : TSuper
    {
        [ODX] public int IdVer;
        [ODX] public int LimitSizePixel;
        [ODX] public int Height;
        [ODX] public int Width;
        [ODX] public byte[] BinaryData;

        [ODX] public int A;
        [ODX] public int R;
        [ODX] public int G;
        [ODX] public int B;

        [ODX] public TList<TDataPackImageTransformed> TransformList;
    }

    public class TDataPackImageDetail : TDataPackCacheElement
    {
        [ODX] public int A;
        [ODX] public int R;
        [ODX] public int G;
        [ODX] public int B;

        [ODX] public int SizeX;
        [ODX] public int SizeY;
        [ODX] public int RectX;
        [ODX] public int RectY;
        [ODX] public int RectWidth;
        [ODX] public int RectHeight;
    }

    /// <summary>
    /// Also carries its own IdVer, but no cache or getter covers sounds; BinaryData.Length drives
    /// its sort order.
    /// </summary>
    public class TDataPackSound : TSuper
    {
        [ODX] public int IdVer;
        [ODX] public bool IsMP3;
        [ODX] public byte[] BinaryData;
        [ODX] public TMsgStructDirectoryItem MsgStructDirectoryItem;
    }

    public class TDataPackUnitType : TDataPackCacheElement
    {
        [ODX] public TMsgStructUnitTemplate UnitTemplate;
        [ODX] public TUnitTemplateData UnitTemplateData;
        [ODX] public int I18NKey;
        [ODX] public byte[] FXIdListAsBinary;
    }
}
