namespace UnitTemplate.UnitType
{
    using global::Common;
    using global::Common.ODX;

    /// <summary>
    /// Free value holding the building state index that is published for the unit.
    /// </summary>
    public class TFreeValueNexus : TSuper
    {
        [ODX]
        public int State;
        /// <summary>
        /// ODX serialization creates instances through this parameterless constructor.
        /// </summary>
        public TFreeValueNexus()  //This constructor is mandatory to be serialized with the TODX system
            : base()
        {
        }

        public TFreeValueNexus(int state)
            : base()
        {
            this.State = state;
        }
    }
}
