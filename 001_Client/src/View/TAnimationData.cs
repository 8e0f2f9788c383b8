/*
 * Holds the key timeline of one animation version. Init_IFN copies the cached key list from the
 * resource loader once it is available. GetBitmapSourceFromKey maps a cycle fraction to the image
 * of the matching key through the image loader.
 */
using System;
using Client.Loader;
using Client.Particle;
using Common;
using Common.Geom;
using Message.Animation;
using Common.Generic;
using System.Collections.Generic;

namespace Client.View
{
    public class TAnimationData<T> : TSuper
    {
        bool m_IsPingPong;
        public bool IsPingPong
        {
            get
            {
                return m_IsPingPong;
            }
        }

        int m_IdAnimVer;
        public int IdAnimVer
        {
            get
            {
                return m_IdAnimVer;
            }
        }

        public readonly TList<double> Keys;
        public readonly TList<TStructAnimationKey> MsgStructAnimationKeyList;

        IImageLoader<T> m_ImageLoader;

        public TAnimationData()
        {
            MsgStructAnimationKeyList = new TList<TStructAnimationKey>();
            Keys = new TList<double>();
        }

        public void Init_IFN(IImageLoader<T> imageLoader, IRessourceLoaderClient ressourceLoader, int idAnimVer)
        {
            m_ImageLoader = imageLoader;
            m_IdAnimVer = idAnimVer;
            TAnimationCacheElement animationCache = ressourceLoader.GetAnimationKeyList_IFP(idAnimVer, null);

            // The lists are filled only once. While the cache returns null they stay empty, so
            // later Init_IFN calls can retry.
            if (animationCache != null && MsgStructAnimationKeyList.Count == 0)
            {
                MsgStructAnimationKeyList.AddRange(animationCache.SortedArray);
                double sumDouble = 0.0;
                foreach (TStructAnimationKey animationKey in MsgStructAnimationKeyList)
                {
                    // Keys[i] holds the Key of MsgStructAnimationKeyList[i], so the two lists
                    // share indexes. The search below relies on SortedArray being in ascending key
                    // order.
                    sumDouble = animationKey.Key;
                    Keys.Add(sumDouble);
                }

                m_IsPingPong = animationCache.IsPingPong;
            }
        }

        public T GetBitmapSourceFromKey(double key, int granularity, TColorTransform colorTransformOrNull, TColor peopleColor)
        {
            int searchIndex;
            for (searchIndex = 0; searchIndex < Keys.Count && Keys[searchIndex] <= key; searchIndex++) ;
            // Takes the last key not above the fraction, or index 0 when the fraction precedes
            // every key; at least one key must be loaded. For example, with keys 0, 0.25, 0.5,
            // 0.75, fraction 0.6 gives index 2. With granularity 2, fraction 0.8 gives index 3,
            // which is rounded down to 2.
            searchIndex = Math.Max(0, searchIndex - 1);
            if (granularity > 1)
            {
                searchIndex -= searchIndex % granularity;
            }

            TStructAnimationKey imagekey = MsgStructAnimationKeyList[searchIndex];

            bool hasBeenCreated;
            T res;
            if (colorTransformOrNull != null)
            {
                res = m_ImageLoader.GetOrCreateBitmapSourceGetter(imagekey.IdVer, colorTransformOrNull, peopleColor, out hasBeenCreated);
            }
            else
            {
                res = m_ImageLoader.GetOrCreateBitmapSourceGetter(imagekey.IdVer, out hasBeenCreated);
            }

            return res;
        }
    }
}
