/*
 * Plays a looping frame animation inside the control's rectangle, drawing the frame whose key
 * matches the elapsed fraction of one cycle. LoadAnimation asks the resource loader for the frame
 * list and passes this object as the callback. If the list is already available, it starts at
 * once. Otherwise the loader later calls OnAnimationLoaded, which fetches the list again and
 * restarts the clock. When the scale is not 1, each frame is resampled once into a texture the
 * size of the rectangle and kept per image id. Those textures are destroyed whenever a new
 * animation is loaded and when the control is removed.
 */
using System;
using Client.Loader;
using Loader;
using Canvas;
using UnityEngine;
using InGameGUI;
using Common.Generic;

namespace Controls
{
    public class TAnimationPlayer : TControl, IOnAnimationLoaded
    {
        private int m_IdAnimationVer;
        private double m_Duration;
        private float m_Scale;
        private TAnimationCacheElement m_AnimationCacheElement;
        private DateTime m_StartDate;

        /// <summary>
        /// Resampled frames keyed by image id, each built at the control's current width and height
        /// and owned by this control until LoadAnimation or OnRemove destroys them.
        /// </summary>
        private TDictionary<int, Texture2D> m_DicoTexture2D;
        private int m_LimitPixel;

        public TAnimationPlayer(Rect rect, int limitPixel)
            : base(rect)
        {
            m_LimitPixel = limitPixel;
            m_DicoTexture2D = new TDictionary<int, Texture2D>();
        }

        public int IdAnimationVer { get { return m_IdAnimationVer; } }

        /// <summary>
        /// The start time is only reset through OnAnimationLoaded, so an animation that is not yet
        /// loaded keeps the previous start time until the loader's callback arrives.
        /// </summary>
        public void LoadAnimation(int idAnimationVer, float scale, double duration)
        {
            m_IdAnimationVer = idAnimationVer;
            m_Duration = duration;
            m_Scale = scale;
            // An id of zero or less clears the frame list, so OnGUI draws nothing.
            if (m_IdAnimationVer > 0)
            {
                m_AnimationCacheElement = Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetAnimationKeyList_IFP(m_IdAnimationVer, this);
                if (m_AnimationCacheElement != null)
                {
                    OnAnimationLoaded(m_IdAnimationVer);
                }
            }
            else
            {
                m_AnimationCacheElement = null;
            }

            // Textures cached for the previous animation are released whether or not the new one
            // loaded.
            foreach (var item in this.m_DicoTexture2D.Values)
            {
                GameObject.Destroy(item);
            }
            this.m_DicoTexture2D.Clear();
        }

        /// <summary>
        /// Unity textures created at runtime are not released by garbage collection alone, so each
        /// cached frame is destroyed here as the control leaves its container.
        /// </summary>
        public override void OnRemove()
        {
            base.OnRemove();
            foreach (var item in this.m_DicoTexture2D.Values)
            {
                GameObject.Destroy(item);
            }
            this.m_DicoTexture2D.Clear();
        }

        protected override void OnGUI()
        {
            if (m_AnimationCacheElement != null)
            {
                DrawImage();
            }
        }
        #region IOnAnimationLoaded Membres

        /// <summary>
        /// Ignores callbacks for an id that is no longer current, so a late load of an earlier
        /// animation cannot replace the one set last.
        /// </summary>
        public void OnAnimationLoaded(int idAnimationVer)
        {
            if (idAnimationVer == m_IdAnimationVer)
            {
                // A null callback is passed because the list is expected to be ready now, and the
                // clock restarts so the cycle begins at its first frame.
                m_AnimationCacheElement = Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetAnimationKeyList_IFP(idAnimationVer, null);
                m_StartDate = DateTime.UtcNow;
            }
        }
        #endregion

        private void DrawImage()
        {
            if (m_AnimationCacheElement.SortedArray != null)
            {
                // Elapsed seconds divided by the duration gives the number of cycles played, and
                // dec keeps only its fractional part in [0, 1). For example, with a 2 s duration
                // and 3.2 s elapsed, d is 1.6 and dec is 0.6.
                TimeSpan span = (DateTime.UtcNow - m_StartDate);
                double d = span.TotalSeconds / m_Duration;
                double dec = d - Math.Floor(d);
                Int32 i = 0;
                // Stops at the first key that is not below dec. With keys 0, 0.25, 0.5, 0.75 and
                // dec 0.6, i stops at 3 and index 2 picks the 0.5 frame. With dec 0, i stays 0 and
                // Math.Max keeps index at 0.
                while (i < m_AnimationCacheElement.SortedArray.Length && m_AnimationCacheElement.SortedArray[i].Key < dec)
                {
                    ++i;
                }
                Int32 index = Math.Max(0, i - 1);
                Int32 idImageVer = m_AnimationCacheElement.SortedArray[index].IdVer;

                if (m_Scale == 1.0f)
                {
                    //Default
                    THelperGUI.Image(MyRect, idImageVer);
                }
                else
                {
                    //Custom Scale
                    Boolean hitLimitPixelSize;
                    IApplyTexture2D bitmapSourceGetter = Loader.TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetOrCreateBitmapSourceGetter(idImageVer, this.m_LimitPixel, out hitLimitPixelSize);
                    if (bitmapSourceGetter != null)
                    {
                        Texture2D inputTexture = bitmapSourceGetter.GetTexture2D();
                        Texture2D outputTexture;
                        // A scaled frame is built only the first time its image id is drawn, and
                        // later frames reuse the cached texture.
                        if (!this.m_DicoTexture2D.TryGetValue(idImageVer, out outputTexture))
                        {
                            outputTexture = Canvas.THelperUnity.CreateTexture((Int32)MyRect.width, (Int32)MyRect.height);
                            m_DicoTexture2D[idImageVer] = outputTexture;
                            for (Int32 row = 0; row < outputTexture.height; ++row)
                            {
                                // The source row is H(s-1)/(2s) + row·H/(outH·s), which keeps the
                                // image centred. The 2·row·H/outH part uses integer division. With
                                // s=2, H=100 and outH=100, rows 0..99 read source rows 25..74
                                // (zoom into the middle half). With s=0.5, rows 25..74 read 0..98,
                                // and the rows outside that range fall out of bounds and become
                                // transparent.
                                Single yf = ((Single)inputTexture.height * (m_Scale - 1.0f) + 2 * row * inputTexture.height / outputTexture.height) / (2.0f * m_Scale);
                                if (yf >= 0 && yf < inputTexture.height)
                                {
                                    Int32 y = (Int32)yf;
                                    for (Int32 column = 0; column < outputTexture.width; ++column)
                                    {
                                        // Same mapping as for rows, applied to columns with the
                                        // input and output widths.
                                        Single xf = ((Single)inputTexture.width * (m_Scale - 1.0f) + 2 * column * inputTexture.width / outputTexture.width) / (2.0f * m_Scale);
                                        if (xf >= 0 && xf < inputTexture.width)
                                        {
                                            outputTexture.SetPixel(column, row, inputTexture.GetPixel((Int32)xf, y));
                                        }
                                        else
                                        {
                                            outputTexture.SetPixel(column, row, Color.clear);
                                        }
                                    }
                                }
                                else
                                {
                                    for (Int32 column = 0; column < outputTexture.width; ++column)
                                    {
                                        outputTexture.SetPixel(column, row, Color.clear);
                                    }
                                }
                            }
                            // Apply uploads the SetPixel changes to the GPU, and the texture would
                            // not show them without it.
                            outputTexture.Apply();
                        }
                        THelperGUI.Image(MyRect, outputTexture);
                    }
                }
            }
        }
    }
}
