/*
 * Chains several color transforms in order. Each transform but the last writes into a fresh
 * in-memory bitmap the size of the target, and that bitmap becomes the source of the next step.
 * The last transform writes into the caller's target. Each intermediate bitmap is released once
 * the following step has read it.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Base;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Client;
using Client.Bitmap;

namespace Client.Particle
{
    [ODXDoc(Name = "List of transformations", Tip = "List of transformations.")]
    public class TColorTransformList : TColorTransform
    {
        #region Attributes

        /// <summary>
        /// Left null by the parameterless constructor; both methods treat null like an empty chain.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsListNotEmptyAndConstraintOK(Tip = "List of transformations, applied in order")]
        public TList<TColorTransform> List;

        /// <summary>
        /// Built on first use and cached, so later edits to List do not change it.
        /// </summary>
        private TString m_Key;

        #endregion Attributes

        #region Constructor

        public TColorTransformList()
        {
        }
        public TColorTransformList(params TColorTransform[] array)
        {
            List = new TList<TColorTransform>();
            foreach (TColorTransform transform in array)
            {
                List.Add(transform);
            }
        }

        #endregion Constructor

        #region Methods

        public override TString UniqueContentKey()
        {
            if (m_Key == null)
            {
                TString key = "List";
                if (List != null)
                {
                    for (int loop = 0; loop < List.Count; ++loop)
                    {
                        // Example: two entries with keys A and B give "List#0_A#1_B", so the order
                        // of the entries is part of the key.
                        key += "#" + loop.ToString() + "_" + List[loop].UniqueContentKey();
                    }
                }
                m_Key = key;
            }
            return m_Key;
        }
        protected override void DoTransform(TBitmapCommon bitmapCommon, TBitmapCommon bitmapCommonSource, TColor peopleColor)
        {
            if (List != null)
            {
                // With zero or one entry no intermediate is needed; an empty list leaves the
                // target untouched.
                if (List.Count <= 1)
                {
                    for (int loop = 0; loop < List.Count; ++loop)
                    {
                        List[loop].Transform(bitmapCommon, bitmapCommonSource, peopleColor);
                    }
                }
                else
                {
                    TBitmapCommon bitmapCommonSrc = bitmapCommonSource;
                    for (int loop = 0; loop < List.Count - 1; loop++)
                    {
                        // Sized from the target, not the source, so every step works at the
                        // target's dimensions.
                        TBitmapCommon bitmapCommonTransformed = new TBitmapInMemory(bitmapCommon.Width, bitmapCommon.Height);
                        List[loop].Transform(bitmapCommonTransformed, bitmapCommonSrc, peopleColor);
                        // This releases the previous intermediate; the caller's source is
                        // never released here.
                        if (bitmapCommonSrc is TBitmapInMemory && bitmapCommonSrc != bitmapCommonSource)
                        {
                            (bitmapCommonSrc as TBitmapInMemory).Release();
                        }
                        bitmapCommonSrc = bitmapCommonTransformed;
                    }
                    // Example with three entries: the loop builds intermediates I0 and I1,
                    // releasing I0 once I1 has been built, and this call then reads I1 into the
                    // target.
                    List[List.Count - 1].Transform(bitmapCommon, bitmapCommonSrc, peopleColor);
                    // With two or more entries, bitmapCommonSrc is an intermediate at this point
                    // and never the caller's source, so this frees the last intermediate.
                    if (bitmapCommonSrc is TBitmapInMemory)
                    {
                        (bitmapCommonSrc as TBitmapInMemory).Release();
                    }
                }
            }
        }
        #endregion Methods
    }
}
