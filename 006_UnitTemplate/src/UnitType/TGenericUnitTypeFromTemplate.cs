namespace UnitTemplate.UnitType
{
    using System;
    using global::Common;
    using global::Common.CommandBase;
    using global::Common.Generic;
    using global::Common.Helper;
    using global::Common.ODX;
    using global::Common.Unit;
    using global::Common.World;
    using Message.Base;
    using Message.Helper;
    using Message.Interface;
    using Message.Unit;
    using UnitTemplate.Common;

    /// <summary>
    /// TUnitTemplateData is not "real" TGenericUnitType, because we defer creation of TGenericUnitType when No LoadLib on Client side
    /// </summary>
    public abstract class TGenericUnitTypeFromTemplate<T> : TCommonUnitTypeFromTemplate2
        where T : TUnitTemplateData
    {
        /// <summary>
        /// Holds the template cast to T. It stays null when the constructor receives data that is
        /// not a T, because "as" yields null instead of throwing.
        /// </summary>
        private T m_UnitTemplateData;

        public T UnitTemplateData
        {
            get
            {
                return m_UnitTemplateData;
            }
        }

        // map from DBKIndexer of FX played on unit to "interval", between 0 and 1, of total unit life
        // example: FX played on unit building: 
        // - FXIdle may have an interval [0, 0.5]
        // - FXConstructing may have an interval [0.5, 0.8]
        // - FXIdleReady may have an interval [0.8, 1]
        private TDictionary<int, TTimeInterval> m_DicoFXToTimeInterval;
        public TDictionary<int, TTimeInterval> DicoFXToTimeInterval
        {
            get
            {
                return m_DicoFXToTimeInterval;
            }
        }

        #region construct

        public TGenericUnitTypeFromTemplate()
        {
        }

        public TGenericUnitTypeFromTemplate(TUnitTemplateData data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            // Mismatched data leaves UnitTemplateData null, so RetrieveRadius then returns its
            // fallback constant.
            m_UnitTemplateData = data as T;
            // Stored as passed; no null check is made here.
            m_DicoFXToTimeInterval = dicoFXToTimeInterval;
        }

        #endregion

        public override TUnitTemplateData GetUnitTemplateData()
        {
            return m_UnitTemplateData;
        }
        
        /// <summary>
        /// Example: DefaultSize X=4, Y=6 gives a radius of 0.5 * 6 = 3. Z never affects the result.
        /// </summary>
        public override double RetrieveRadius()
        {
            if (UnitTemplateData != null)
            {
                // Radius is half of the Bounding Sphere Diameter defined by the unit size x,y,z
                // Only X and Y are used here.
                double radius = 0.5 * Math.Max(UnitTemplateData.DefaultSize.X, UnitTemplateData.DefaultSize.Y);

                return radius;
            }

            // Returned whenever no template data is present, including after the parameterless
            // constructor.
            return 8.8888888e+07;
        }
    }
}
