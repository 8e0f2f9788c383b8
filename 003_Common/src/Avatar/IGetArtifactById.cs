namespace Common.Avatar
{
    /// <summary>
    /// Use GetArtifact_IFP when an id of zero or less must yield null without a lookup.
    /// </summary>
    public interface IGetArtifactById
    {
        /// <summary>
        /// Return null if not found
        /// </summary>
        /// <returns>null if not found</returns>
        TArtifact GetArtifact(int idArtifact);

        /// <summary>
        /// Return non-null value only if idArtifact>0. Ideal for referential tests
        /// </summary>
        TArtifact GetArtifact_IFP(int idArtifact);
    }
}
