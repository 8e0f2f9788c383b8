/*
 * Wraps one image for Unity rendering. It keeps the encoded bytes and decodes them on first use
 * into a compressed Texture2D plus a Material, which sprites then share through ApplyTexture2D.
 * Color-transformed variants are computed on demand and cached in a two-level dictionary keyed by
 * transform content key and people color; each variant is itself an element of this class, built
 * from a generated texture. NbSprite counts the holders bound to an element. ManageCache uses that
 * count with a 180-second idle timer to destroy textures and materials that can be rebuilt, and to
 * drop idle generated variants. GetTexture2D and the byte-only and texture constructors set
 * DoNotReduce, which keeps ManageCache, when called on that element, from releasing its own
 * texture.
 */
using System;
using Common.Base;
using Canvas;
using Common.Geom;
using Client.Particle;
using Common.Generic;
using Client.Loader;
using UnityEngine;
using Common.RealTime;
using Player.Loader;

namespace Loader
{
    /// <summary>
    /// Something that can bind its material to a sprite or hand out its Texture2D;
    /// TCacheImageElementUnity is the implementation shown.
    /// </summary>
    public interface IApplyTexture2D
    {
        void ApplyTexture2D(TUnitySprite unitySprite);
        Texture2D GetTexture2D();
    }

    public class TCacheImageElementUnity : TCacheImageElement<IApplyTexture2D>, IApplyTexture2D
    {
        /// <summary>
        /// Encoded image data, anything Texture2D.LoadImage accepts. It is null for elements built
        /// from a texture, which therefore cannot be decoded again.
        /// </summary>
        private byte[] m_BinaryImage;
        private Texture2D m_Texture2D;
        private Material m_Material;

        /// <summary>
        /// Maps a transform content key, then a people color, to the cached variant. It is created
        /// lazily, so null means no variant has been asked for or added yet.
        /// </summary>
        private TDictionaryLight<TString, TDictionaryLight<TColor, TCacheImageElementUnity>> m_DicoTransformed;
        
        /// <summary>
        /// Refreshed by the constructors, ApplyTexture2D, GetTexture2D and ManageCache itself.
        /// ManageCache treats the element as idle once this is more than 180 seconds old.
        /// </summary>
        private DateTime m_DateLastAccess;

        private Boolean m_DoNotReduce;
        /// <summary>
        /// Number of holders using this element's texture. ApplyTexture2D moves one sprite's count
        /// from its previous element to this one, and GetTexture2D adds one that nothing in this
        /// class takes back. Textures are only released while it is 0.
        /// </summary>
        public int NbSprite;

        /// <summary>
        /// Creates a reducible element: ManageCache may destroy its texture and material when idle,
        /// because they can be decoded again from the bytes. idImageVer is not stored.
        /// </summary>
        public TCacheImageElementUnity(byte[] binaryImage, int idImageVer)
        {
            m_BinaryImage = binaryImage;
            m_DateLastAccess = DateTime.UtcNow;
            m_DicoTransformed = null;
            m_DoNotReduce = false;
        }

        /// <summary>
        /// Same as above but flagged DoNotReduce, so ManageCache on this element keeps its texture.
        /// LoadDataPack uses it for pre-transformed variants and minimaps.
        /// </summary>
        public TCacheImageElementUnity(byte[] binaryImage)
        {
            m_BinaryImage = binaryImage;
            m_DateLastAccess = DateTime.UtcNow;
            m_DicoTransformed = null;
            m_DoNotReduce = true;
        }

        /// <summary>
        /// Wraps an already built texture with no bytes behind it. Compress(true) compresses it at
        /// high quality, and Apply(false, true) uploads it without mipmaps and discards the
        /// CPU-side copy. Any SetPixel writes made by the caller are sent to the GPU here, and the
        /// pixels cannot be read back afterward.
        /// </summary>
        public TCacheImageElementUnity(Texture2D texture2D)
        {            
            m_DateLastAccess = DateTime.UtcNow;
            
            m_BinaryImage = null;
            m_Texture2D = texture2D;

            m_DicoTransformed = null;

            m_Texture2D.Compress(true);
            m_DoNotReduce = true;
            m_Texture2D.Apply(false, true);            
        }

        public Boolean DoNotReduce
        {
            get { return m_DoNotReduce; }
        }

        public Boolean HasBinaryImage
        {
            get { return m_BinaryImage != null; }
        }

        /// <summary>
        /// Builds the texture and material once and does nothing afterward; every accessor that
        /// needs pixels or the material calls it first. If only the material is missing, as after
        /// the texture constructor, just the material is created.
        /// </summary>
        private void Prepare_IFN()
        {
            if (m_Material == null)
            {
                if (m_Texture2D == null)
                {
                    TPerf.Start("Texture Prepare");
                    // The 1x1 size is a placeholder, because LoadImage resizes the texture to the
                    // decoded image's dimensions.
                    m_Texture2D = THelperUnity.CreateTexture(1, 1);
                    m_Texture2D.LoadImage(m_BinaryImage);

                    // This zero-length timer, named after the dimensions, only records the decoded
                    // size in TPerf.
                    TPerf.Start("Texture Prepare " + m_Texture2D.width + ":" + m_Texture2D.height);
                    TPerf.Stop("Texture Prepare " + m_Texture2D.width + ":" + m_Texture2D.height);
                    m_Texture2D.Compress(true);

                    // Only images larger than twice LIMIT_PIXEL in either dimension are uploaded
                    // and made unreadable here; smaller ones stay readable and keep a CPU-side
                    // copy.
                    if ((m_Texture2D.height > Message.Image.TMsgStructImage.LIMIT_PIXEL * 2) ||
                        (m_Texture2D.width > Message.Image.TMsgStructImage.LIMIT_PIXEL * 2))
                    {
                        m_Texture2D.Apply(false, true);
                    }
                    TPerf.Stop("Texture Prepare");
                }

                m_Material = THelperUnity.CreateMaterial(m_Texture2D, 1.0f, EShaderType.Unit);
            }
        }

        /// <summary>
        /// Registers a precomputed variant under the given transform key and people color, creating
        /// the inner dictionaries as needed. An entry already present for the same pair is kept,
        /// and the new element is ignored.
        /// </summary>
        public void AddTransformed_IFN(String key, Common.Geom.TColor peopleColor, TCacheImageElementUnity cacheImageElementUnity)
        {
            if (m_DicoTransformed == null)
            {
                m_DicoTransformed = new TDictionaryLight<TString, TDictionaryLight<TColor, TCacheImageElementUnity>>();
            }

            if (!m_DicoTransformed.ContainsKey(key))
            {
                m_DicoTransformed[key] = new TDictionaryLight<TColor, TCacheImageElementUnity>();
            }


            if (!m_DicoTransformed[key].ContainsKey(peopleColor))
            {
                m_DicoTransformed[key][peopleColor] = cacheImageElementUnity;
            }
        }

        /// <summary>
        /// Reports memory use. isCompressed means the texture has not been decoded or was released,
        /// so only the encoded bytes count. When both bytes and texture exist, the texture counts 4
        /// bytes per pixel, so 256x128 gives 131072 in totalBytesUncompressed. nbColored counts
        /// transform keys, not individual variants.
        /// </summary>
        public override void GetDebugInfo(out bool isDirect, out bool isCompressed, out int nbColored, out int nbColoredCompressed, out int totalBytesCompressed, out int totalBytesUncompressed)
        {
            isDirect = true;

            isCompressed = m_Texture2D == null;
            nbColoredCompressed = 0;
            if (m_DicoTransformed == null)
            {
                nbColored = 0;
            }
            else
            {
                nbColored = m_DicoTransformed.Count;
            }

            if (isCompressed && m_BinaryImage != null)
            {
                totalBytesCompressed = m_BinaryImage.Length;
                totalBytesUncompressed = 0;
            }
            else if (m_BinaryImage != null)
            {
                totalBytesCompressed = m_BinaryImage.Length;
                totalBytesUncompressed = m_Texture2D.width * m_Texture2D.height * 4;
            }
            else
            {
                // With no bytes, the texture itself is the stored form, so its raw size goes into
                // totalBytesCompressed.
                totalBytesCompressed = m_Texture2D.width * m_Texture2D.height * 4;
                totalBytesUncompressed = 0;
            }

            if (m_DicoTransformed != null)
            {
                foreach (var dicoTransformedOneKey in m_DicoTransformed.Values)
                {
                    foreach (var dicoCacheImageElementUnity in dicoTransformedOneKey.Values)
                    {
                        // Reading PixelHeight and PixelWidth runs Prepare_IFN on each variant, so
                        // a variant whose texture and material were released is rebuilt by this
                        // call.
                        totalBytesCompressed += dicoCacheImageElementUnity.PixelHeight * dicoCacheImageElementUnity.PixelWidth * 4;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cached variant for this transform and people color, or on a miss computes it
        /// with Transform and caches it. Each pair is therefore computed once while it stays
        /// cached. This lookup does not refresh this element's access time.
        /// </summary>
        public override IApplyTexture2D GetTransformedSource(TColorTransform colorTransform, TColor peopleColor)
        {
            if (m_DicoTransformed == null)
            {
                m_DicoTransformed = new TDictionaryLight<TString, TDictionaryLight<TColor, TCacheImageElementUnity>>();
            }

            TCacheImageElementUnity transformedTextureElementUnity;

            TDictionaryLight<TColor, TCacheImageElementUnity> dicoTransformedOneKey;
            if (!m_DicoTransformed.TryGetValue(colorTransform.UniqueContentKey(), out dicoTransformedOneKey))
            {
                dicoTransformedOneKey = new TDictionaryLight<TColor, TCacheImageElementUnity>();
                m_DicoTransformed[colorTransform.UniqueContentKey()] = dicoTransformedOneKey;
            }

            if (!dicoTransformedOneKey.TryGetValue(peopleColor, out transformedTextureElementUnity))
            {
                transformedTextureElementUnity = Transform(colorTransform, peopleColor);
                dicoTransformedOneKey[peopleColor] = transformedTextureElementUnity;
            }
            return transformedTextureElementUnity;
        }

        /// <summary>
        /// Renders colorTransform into a new texture the same size as this image, since divider 1
        /// keeps full resolution. The result is wrapped as a DoNotReduce element with no bytes,
        /// which ManageCache on the parent removes once it is idle and unused.
        /// </summary>
        private TCacheImageElementUnity Transform(
            TColorTransform colorTransform,
            TColor peopleColor)
        {
            var width = PixelWidth;
            var height = PixelHeight;

            var divider = 1;
            var result = THelperUnity.CreateTexture(width / divider, height / divider);

            Prepare_IFN();

            TPerf.Start("TColorTransform");
            TBitmapUnity resultbitmap = new TBitmapUnity(result, false, false, true, false, 1);
            TBitmapUnity sourceBitmap = new TBitmapUnity(m_Texture2D, false, true, true, true, divider);
            colorTransform.Transform(resultbitmap, sourceBitmap, peopleColor);
            // Apply pushes the written pixels into result before both wrappers are released; the
            // element constructor then compresses it and makes it unreadable.
            resultbitmap.Apply();
            resultbitmap.Release();
            sourceBitmap.Release();
            TPerf.Stop("TColorTransform");
            

            TCacheImageElementUnity unityTransformImageElement = new TCacheImageElementUnity(result);

            return unityTransformImageElement;
        }

        /// <summary>
        /// Always false here, whether or not the texture is decoded.
        /// </summary>
        public override bool IsCompressed
        {
            get { return false; }
        }


        /// <summary>
        /// Does nothing until this element has been idle for more than 180 seconds, then resets the
        /// timer, so the work below runs at most once per 180 seconds per element. The element's
        /// own texture and material are destroyed only if bytes exist to rebuild them, DoNotReduce
        /// is off, no sprite uses it and a material exists. The next Prepare_IFN decodes them
        /// again.
        /// </summary>
        public override void ManageCache()
        {
            var dateMax = DateTime.UtcNow.AddSeconds(-180);
            if (m_DateLastAccess < dateMax)
            {
                m_DateLastAccess = DateTime.UtcNow;
                if (m_BinaryImage != null && !m_DoNotReduce && NbSprite == 0 && m_Material != null)
                {
                    GameObject.Destroy(m_Material);
                    m_Material = null;
                    GameObject.Destroy(m_Texture2D);
                    m_Texture2D = null;

                }

                // Each variant is checked against its own idle timer. A variant with bytes loses
                // its texture and material when no sprite uses it, but stays in the dictionary if
                // DoNotReduce is set. A generated variant without bytes is destroyed and removed,
                // and GetTransformedSource recomputes it if it is asked for again.
                if (m_DicoTransformed != null)
                {
                    foreach (TString key in ((TDictionaryLight<TString, TDictionaryLight<TColor, TCacheImageElementUnity>>)m_DicoTransformed).Keys)
                    {
                        var dicoTransformedOneKey = m_DicoTransformed[key];

                        foreach (var tColor in dicoTransformedOneKey.Keys)
                        {
                            var cacheImageElementUnity = (TCacheImageElementUnity)dicoTransformedOneKey[tColor];

                            if (cacheImageElementUnity.m_DateLastAccess < dateMax)
                            {
                                cacheImageElementUnity.m_DateLastAccess = DateTime.UtcNow;
                                if (cacheImageElementUnity.HasBinaryImage)
                                {
                                    if (cacheImageElementUnity.NbSprite == 0)
                                    {
                                        if (cacheImageElementUnity.m_Material != null)
                                        {
                                            GameObject.Destroy(cacheImageElementUnity.m_Material);
                                            cacheImageElementUnity.m_Material = null;
                                        }
                                        GameObject.Destroy(cacheImageElementUnity.m_Texture2D);
                                        cacheImageElementUnity.m_Texture2D = null;

                                        if (!cacheImageElementUnity.DoNotReduce)
                                        {
                                            dicoTransformedOneKey.Remove(tColor);
                                            // Leaving the inner loop after a removal keeps the
                                            // dictionary from being changed while it is
                                            // enumerated; the remaining colors under this key wait
                                            // for a later pass.
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    if (cacheImageElementUnity.NbSprite == 0)
                                    {
                                        if (cacheImageElementUnity.m_Material != null)
                                        {
                                            GameObject.Destroy(cacheImageElementUnity.m_Material);
                                            cacheImageElementUnity.m_Material = null;
                                        }
                                        GameObject.Destroy(cacheImageElementUnity.m_Texture2D);
                                        cacheImageElementUnity.m_Texture2D = null;

                                        dicoTransformedOneKey.Remove(tColor);
                                        break;
                                    }
                                }

                            }
                        }
                        if (dicoTransformedOneKey.Count == 0)
                        {
                            m_DicoTransformed.Remove(key);
                        }

                    }


                }
            }
        }

        /// <summary>
        /// Decodes the image if needed, so reading the size alone brings a released texture back.
        /// </summary>
        public override int PixelHeight
        {
            get
            {
                Prepare_IFN();
                return m_Texture2D.height;
            }
        }

        public override int PixelWidth
        {
            get
            {
                Prepare_IFN();
                return m_Texture2D.width;
            }
        }

        public override IApplyTexture2D Source
        {
            get { return this; }
        }


        /// <summary>
        /// Binds a sprite to this element: moves the sprite's reference count from its previous
        /// element to this one and shares this element's material. Re-applying the same element
        /// decrements and then increments, leaving NbSprite unchanged.
        /// </summary>
        public void ApplyTexture2D(TUnitySprite unitySprite)
        {
            Prepare_IFN();
            if (unitySprite.CacheImageElementUnity != null)
            {
                unitySprite.CacheImageElementUnity.NbSprite--;
            }
            unitySprite.CacheImageElementUnity = this;
            unitySprite.CacheImageElementUnity.NbSprite++;

            unitySprite.Material = m_Material;
            m_DateLastAccess = DateTime.UtcNow;
        }

        public override byte[] BinaryImage { get { return m_BinaryImage; } }


        /// <summary>
        /// Hands out the texture itself and pins it: DoNotReduce and the extra NbSprite count stop
        /// ManageCache from destroying it while that count is held, and nothing in this class gives
        /// the count back.
        /// </summary>
        public Texture2D GetTexture2D()
        {
            Prepare_IFN();
            m_DoNotReduce = true;
            m_DateLastAccess = DateTime.UtcNow;
            NbSprite++;
            return m_Texture2D;
        }
    }
}
