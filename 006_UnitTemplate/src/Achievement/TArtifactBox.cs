using Common.Avatar;
using Common.ODX;

namespace UnitTemplate.Achievement
{
    /// <summary>
    /// This class defines a box containing an Artifact (therefore no primitive type exist)
    /// </summary>
    public class TArtifactBox : TSuper//used for TList
    {
        /// <summary>
        /// Id
        /// </summary>
        [ODXAttribute, ODXConstraintIsArtifactNotNull(Tip = "Artifact.")]
        public int Artifact;
    }
}
