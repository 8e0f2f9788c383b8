/*
 * Downloads images with UnityEngine.WWW and feeds finished downloads into the base loader's cache.
 * Single-image and minimap requests start immediately. Group requests are only queued by
 * SendQueryGroup and are started by OnUpdate, at most one new one per call and only while fewer
 * than three are running. OnUpdate must be called repeatedly: each call takes at most one finished
 * request of each kind, registers it and drops it from its table. LoadDataPack fills the same
 * caches from bundled data without any download, and GetColorTexture builds solid-color textures
 * locally.
 */
using System;
using Client.Loader;
using Color = UnityEngine.Color;
using Message.Image;
using Common.Geom;
using Player.Helper;
using Message.Map;
using Common.Base;
using Canvas;
using Common.Interface;
using System.Collections.Generic;
using Client.View;
using Message.DataPack;
using Player.Loader;
using Client.Particle;
using Common.Generic;

namespace Loader
{
    public class TImageLoaderUnity : TImageLoader<IApplyTexture2D, System.Uri>, IImageLoader<IApplyTexture2D>
    {
        /// <summary>
        /// Group request URI to its download; a null value means the request is queued but not yet
        /// started.
        /// </summary>
        private TDictionary<System.Uri, UnityEngine.WWW> m_DicoUriToWWW;
        /// <summary>
        /// Running single-image download to the cache key its result is registered under.
        /// </summary>
        private TDictionary<UnityEngine.WWW, TImageKey> m_WWWToKey;

        /// <summary>
        /// One pinned 4x4 texture per color, built on the first request for that color.
        /// </summary>
        private TDictionary<TColor, IApplyTexture2D> m_DicoColorToApplyTexture2D;
        /// <summary>
        /// Minimaps already available, from a download or a datapack; this table is checked before
        /// any request is started.
        /// </summary>
        private TDictionary<int, IApplyTexture2D> m_DicoMinimapToApplyTexture2D;
        /// <summary>
        /// Minimap downloads in progress, one per map version.
        /// </summary>
        private TDictionary<int, UnityEngine.WWW> m_MinimapToWWW;

        public TImageLoaderUnity()
        {
            m_DicoUriToWWW = new TDictionary<System.Uri, UnityEngine.WWW>();
            m_WWWToKey = new TDictionary<UnityEngine.WWW, TImageKey>();
            m_DicoColorToApplyTexture2D = new TDictionary<TColor, IApplyTexture2D>();
            m_DicoMinimapToApplyTexture2D = new TDictionary<int, IApplyTexture2D>();
            m_MinimapToWWW = new TDictionary<int, UnityEngine.WWW>();
        }

        public override void NotifyImageLoadAsked(int idImageVer, int limitPixelSize)
        {
            base.NotifyImageLoadAsked(idImageVer, limitPixelSize);
        }

        /// <summary>
        /// Returns null until the minimap is available. The first call for an id starts the
        /// download, and later calls wait for OnUpdate to store the result, so callers poll again.
        /// </summary>
        public override IApplyTexture2D GetMinimap(int idMapVer)
        {
            if (m_DicoMinimapToApplyTexture2D.ContainsKey(idMapVer))
            {
                return m_DicoMinimapToApplyTexture2D[idMapVer];
            }
            else
            {
                if (!m_MinimapToWWW.ContainsKey(idMapVer))
                {
                    string url = THelperURL.GetMinimapURL(idMapVer);
                    UnityEngine.WWW www = new UnityEngine.WWW(url);
                    m_MinimapToWWW[idMapVer] = www;
                }
                return null;
            }
        }

        /// <summary>
        /// Starts the download right away and returns null. The image only becomes available when
        /// OnUpdate sees the request finish and calls RegisterImage with this key.
        /// </summary>
        protected override IApplyTexture2D SendQueryAndCreateBitmapImage(TImageKey key, int idImageVer, int limitSizePixel)
        {
            string fullUrl = TLoaderSingleton.BASE_URL + "/FileDownloader.ashx?type=img&limit=" + limitSizePixel + "&id=" + idImageVer + "&user=" + TLoaderSingleton.GetSingleton().UserId + Client.Protocol.TQueryQueue.URL_VERSION_PARAM;

            UnityEngine.WWW www = new UnityEngine.WWW(fullUrl);
            m_WWWToKey[www] = key;

            return null;
        }

        /// <summary>
        /// Only records the URI with a null download, and OnUpdate starts it when a slot is free.
        /// The returned Uri is the value OnUpdate later hands to FindGroupKey.
        /// </summary>
        protected override Uri SendQueryGroup(String idsAsString, String limitSizePixelAsString)
        {
            string fullUrl = TLoaderSingleton.BASE_URL + "/FileDownloader.ashx?type=imgs&limit=" + limitSizePixelAsString + "&id=" + idsAsString + "&user=" + TLoaderSingleton.GetSingleton().UserId + Client.Protocol.TQueryQueue.URL_VERSION_PARAM;

            Uri uri = new Uri(fullUrl, UriKind.Absolute);
            m_DicoUriToWWW[uri] = null;

            return uri;
        }

        /// <summary>
        /// Polls the three request tables in turn. Only one group, one single-image and one minimap
        /// result can be handled per call, which spreads the registration work over successive
        /// calls.
        /// </summary>
        internal void OnUpdate()
        {
            Uri selectedUri = null;
            // Counts of started and queued group requests. They are complete only when the scan
            // below ends without a break.
            int nbWWWInList = 0;
            int nbWWWToLauch = 0;

            if (m_DicoUriToWWW.Count > 0)
            {
                foreach (var uri in m_DicoUriToWWW.Keys)
                {
                    var www = m_DicoUriToWWW[uri];

                    if (www != null)
                    {
                        nbWWWInList++;
                        // A failed group request is removed like a finished one, without being
                        // retried, so it no longer counts as in flight. Failed single-image and
                        // minimap requests stay in their dictionaries.
                        if ((www.error == null))
                        {
                            if (www.isDone)
                            {
                                selectedUri = uri;
                                // Registration runs under m_CriticalSection so it does not
                                // interleave with other code holding that lock.
                                lock (m_CriticalSection)
                                {
                                    String keyGroup = FindGroupKey(uri);
                                    if (keyGroup != null)
                                    {
                                        // The factory passed here builds reducible elements from
                                        // the bytes and image version that RegisterGroup hands it.
                                        RegisterGroup(keyGroup,
                                        www.bytes,
                                        (b, idver, i) => { return new TCacheImageElementUnity(b, idver); });
                                    }
                                }


                                break;
                            }
                        }
                        else
                        {
                            selectedUri = uri;
                            break;
                        }
                    }
                    else
                    {
                        nbWWWToLauch++;
                    }

                }
            }

            // Removal happens after the loop so the table is not changed while it is enumerated.
            if (selectedUri != null)
            {
                m_DicoUriToWWW.Remove(selectedUri);
            }
            else
            {
                // A new group request starts only when nothing finished this call, at least one is
                // queued and fewer than three are running. For example, with two running and four
                // queued, one more is started, and later calls start none until one completes.
                if ((nbWWWToLauch > 0) && (nbWWWInList < 3))
                {
                    foreach (var uri in m_DicoUriToWWW.Keys)
                    {
                        var www = m_DicoUriToWWW[uri];
                        if (www == null)
                        {
                            m_DicoUriToWWW[uri] = new UnityEngine.WWW(uri.AbsoluteUri);
                            break;
                        }
                    }
                }
            }

            UnityEngine.WWW selectedWWW = null;
            if (m_WWWToKey.Count > 0)
            {
                foreach (var www in m_WWWToKey.Keys)
                {
                    if ((www.error == null))
                    {
                        if (www.isDone)
                        {
                            selectedWWW = www;
                            lock (m_CriticalSection)
                            {


                                int idImageVer;
                                int limitSizePixel;
                                // The element constructor needs the image version stored in the
                                // key.
                                ReadImageKey(m_WWWToKey[www], out idImageVer, out limitSizePixel);
                                RegisterImage(
                                    m_WWWToKey[www],
                                    new TCacheImageElementUnity(www.bytes, idImageVer));
                            }
                            break;
                        }
                    }
                }
            }

            if (selectedWWW != null)
            {
                m_WWWToKey.Remove(selectedWWW);
            }

            // -1 marks that no minimap finished; only ids of zero or more are treated as selected.
            int selectedId = -1;

            if (m_MinimapToWWW.Count > 0)
            {
                foreach (var id in m_MinimapToWWW.Keys)
                {
                    UnityEngine.WWW www = m_MinimapToWWW[id];
                    if ((www.error == null))
                    {
                        if (www.isDone)
                        {
                            selectedId = id;
                            // Minimaps use the DoNotReduce constructor, so ManageCache on them
                            // keeps their texture.
                            m_DicoMinimapToApplyTexture2D[id] = new TCacheImageElementUnity(www.bytes);
                            break;
                        }
                    }

                }
            }

            if (selectedId >= 0)
            {
                m_MinimapToWWW.Remove(selectedId);
            }

        }


        /// <summary>
        /// This overload and the next use TMsgStructImage.LIMIT_PIXEL as the size limit.
        /// </summary>
        public IApplyTexture2D GetOrCreateBitmapSourceGetter(int idImageVer, out Boolean isAlreadyLoaded)
        {
            return GetOrCreateBitmapSourceGetterWithLimitPixel(idImageVer, Message.Image.TMsgStructImage.LIMIT_PIXEL, out isAlreadyLoaded);
        }

        public IApplyTexture2D GetOrCreateBitmapSourceGetter(int idImageVer, TColorTransform colorTransform, TColor peopleColor, out Boolean isAlreadyLoaded)
        {
            return GetOrCreateBitmapSourceGetter(idImageVer, Message.Image.TMsgStructImage.LIMIT_PIXEL, colorTransform, peopleColor, out isAlreadyLoaded);
        }

        public IApplyTexture2D GetOrCreateBitmapSourceGetterWithLimitPixel(int idImageVer, int limitPixelSize, out Boolean isAlreadyLoaded)
        {
            return GetOrCreateBitmapSourceGetter(idImageVer, limitPixelSize, out isAlreadyLoaded);
        }

        /// <summary>
        /// Returns one shared element per color, built on the first call from a 4x4 texture filled
        /// with that color.
        /// </summary>
        public IApplyTexture2D GetColorTexture(TColor color)
        {
            IApplyTexture2D cacheImage;
            if (!m_DicoColorToApplyTexture2D.TryGetValue(color, out cacheImage))
            {
                var texture = THelperUnity.CreateTexture(4, 4);
                for (var x = 0; x < 4; x++)
                {
                    for (var y = 0; y < 4; y++)
                    {
                        texture.SetPixel(x, y, THelperUnity.ConvertColor(color));
                    }
                }
                // The element constructor's Apply uploads the SetPixel writes, and the texture is
                // compressed and made unreadable there.
                cacheImage = new TCacheImageElementUnity(texture);
                m_DicoColorToApplyTexture2D[color] = cacheImage;
            }
            return cacheImage;
        }


        public override void FillDataPack(TDataPack dataPack, TImageDetailLoader imageDetailLoader)
        {

        }

        /// <summary>
        /// Loads slice indiceToLoad out of nbIndiceToLoad parts of ImageList, so loading slices 0
        /// through nbIndiceToLoad-1 covers the whole list. With 10 images and 3 slices, integer
        /// division gives indices 0-2, 3-5 and 6-9, so each image is loaded exactly once.
        /// </summary>
        public override void LoadDataPack(TDataPack dataPack, TImageDetailLoader imageDetailLoader, int indiceToLoad, int nbIndiceToLoad)
        {
            if (dataPack.ImageList != null)
            {

                int indStart = (indiceToLoad * dataPack.ImageList.Count) / nbIndiceToLoad;
                int indEnd = ((indiceToLoad + 1) * dataPack.ImageList.Count) / nbIndiceToLoad - 1;

                for (int dataIndice = indStart; dataIndice <= indEnd; dataIndice++)
                {
                    var item = dataPack.ImageList[dataIndice];
                    var key = GetImageKey(item.IdVer, item.LimitSizePixel);
                    // Images already in the cache are skipped, together with their transform list.
                    if (!m_CacheImage.ContainsKey(key))
                    {
                        TCacheImageElementUnity cacheImageElement = new TCacheImageElementUnity(item.BinaryData, item.IdVer);
                        m_CacheImage[key] = cacheImageElement;
                        m_ManageQueue.Enqueue(cacheImageElement);
                        if (item.TransformList != null)
                        {
                            foreach (var transformedItem in item.TransformList)
                            {
                                TCacheImageElementUnity transformedCacheImageElement = new TCacheImageElementUnity(transformedItem.BinaryData);
                                // Pre-transformed variants are stored under TColor.Green as the
                                // people color. Only GetTransformedSource lookups with that color
                                // find them; any other color computes a new variant.
                                cacheImageElement.AddTransformed_IFN(transformedItem.TransformKey, Common.Geom.TColor.Green, transformedCacheImageElement);
                                // Called once per variant, this decodes the parent right away,
                                // sets DoNotReduce and adds one to its NbSprite each time, so
                                // ManageCache on the parent will not release it.
                                cacheImageElement.GetTexture2D();
                            }
                        }
                    }
                }
            }

            if (indiceToLoad == 0) // done only once
            {
                if (dataPack.MinimapList != null)
                {
                    foreach (var minimapItem in dataPack.MinimapList)
                    {
                        // An id already present keeps its existing element.
                        if (!m_DicoMinimapToApplyTexture2D.ContainsKey(minimapItem.IdVer))
                        {
                            TCacheImageElementUnity minimapCacheImageElement = new TCacheImageElementUnity(minimapItem.BinaryData);
                            m_DicoMinimapToApplyTexture2D[minimapItem.IdVer] = minimapCacheImageElement;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the inherited overload taking a size
        /// limit and a color transform.
        /// </summary>
        IApplyTexture2D IImageLoader<IApplyTexture2D>.GetOrCreateBitmapSourceGetter(int idImageVer, int limitPixelSize, TColorTransform colorTransform, TColor peopleColor, out bool isAlreadyLoaded)
        {
            return GetOrCreateBitmapSourceGetter(idImageVer, limitPixelSize, colorTransform, peopleColor, out isAlreadyLoaded);
        }


    }
}
