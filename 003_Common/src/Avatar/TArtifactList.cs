/*
 * Wraps a default list of artifact id and quantity pairs as a single ODX object.
 */
using Common.Generic;
using Common.ODX;
using Common.Unit;

namespace Common.Avatar
{
    public class TArtifactList : TSuper
    {
        [ODX]
        [ODXConstraintIsListNullOrConstraintOK(Tip = "Default Artifact List")]
        public TList<TArtifactQuantity> ArtifactList;
    }
}
