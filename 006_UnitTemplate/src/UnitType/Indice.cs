namespace UnitTemplate.UnitType
{
    /// <summary>
    /// Indices used by TUnitTemplateNexus.
    /// </summary>
    public static class Indice
    {
        /// <summary>
        /// Indices in the PropertyList, in the order TUnitTemplateNexus.Init adds them.
        /// </summary>
        public enum Property
        {
            BuildDescriptor,
            BuildList,
            BuildDone,
            BuildStartDate,
            CurrentBuild,
            RallyPoint
        }

        /// <summary>
        /// Building states published through TFreeValueNexus.
        /// </summary>
        public enum State
        {
            NoPeople,
            Build
        }
    }
}
