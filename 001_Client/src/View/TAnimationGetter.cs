/*
 * Binds one animation version to its image and resource loaders and to the colour settings of its
 * latest caller. It creates its TAnimationData up front and tries to load the keys immediately.
 * The computers call TryInit_IFN and then GetBitmapSourceFromKey, so frames are drawn with the
 * colours given in the preceding TryInit_IFN call.
 */
using Client.Loader;
using Client.Particle;
using Common;
using Common.Geom;
using Message.Animation;

using Common.Generic;


namespace Client.View
{
    public class TAnimationGetter<T> : TSuper
    {
        IImageLoader<T> m_ImageLoader;
        IRessourceLoaderClient m_RessourceLoader;

        int m_IdAnimVer;
        TColorTransform m_ColorTransformOrNull;
        TColor m_PeopleColor;

        TAnimationData<T> m_AnimationData;
        public TAnimationData<T> AnimationData
        {
            get
            {
                return m_AnimationData;
            }
        }

        public TAnimationGetter(IImageLoader<T> imageLoader, IRessourceLoaderClient ressourceLoader, int idAnimVer)
        {
            m_IdAnimVer = idAnimVer;
            m_RessourceLoader = ressourceLoader;
            m_ImageLoader = imageLoader;
            m_AnimationData = new TAnimationData<T>();
            // The key list may not be available yet; TryInit_IFN retries while no keys are
            // present.
            m_AnimationData.Init_IFN(m_ImageLoader, m_RessourceLoader, m_IdAnimVer);
        }

        public T GetBitmapSourceFromKey(double key, int granularity)
        {
            return m_AnimationData.GetBitmapSourceFromKey(key, granularity, m_ColorTransformOrNull, m_PeopleColor);
        }

        /// <summary>
        /// Stores the colour settings used by later GetBitmapSourceFromKey calls, and asks the
        /// loader for the keys again while none are loaded.
        /// </summary>
        public void TryInit_IFN(TColorTransform colorTransformOrNull, TColor peopleColor)
        {
            m_ColorTransformOrNull = colorTransformOrNull;
            m_PeopleColor = peopleColor;
            if (m_AnimationData.Keys.Count == 0)
            {
                m_AnimationData.Init_IFN(m_ImageLoader, m_RessourceLoader, m_IdAnimVer);
            }
        }
    }
}
