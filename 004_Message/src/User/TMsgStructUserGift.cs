/*
 * Gift variants sharing an icon: the abstract base holds Icon, and each concrete subclass adds one
 * payload, a gold amount, a diamond amount or an artifact.
 */
using Common.ODX;
using Common.Protocol;
using Common.Avatar;

namespace Message.User
{
    /// <summary>
    /// User gifts, gold, diamond, etc.
    /// </summary>
    [ODXType(HasConstraints = true)]
    public abstract class TMsgStructUserGift: TSuper
    {
        [ODXConstraintIsImage(Tip = "Image")]
        [ODXPropertyOrField(IsMandatory = true)]
        public int Icon;
    }

    [ODXType(HasConstraints = true)]
    public class TMsgStructUserGiftGold : TMsgStructUserGift
    {
        /// <summary>
        /// Constrained to be strictly positive, so zero gold does not meet it.
        /// </summary>
        [ODXConstraintIsIntStrictlyPositive(Tip = "Amount of Gold")]
        [ODXPropertyOrField(IsMandatory = true)]
        public int Amount;
    }

    [ODXType(HasConstraints = true)]
    public class TMsgStructUserGiftDiamond : TMsgStructUserGift
    {
        [ODXConstraintIsIntStrictlyPositive(Tip = "Amount of Diamond")]
        [ODXPropertyOrField(IsMandatory = true)]
        public int Amount;
    }

    [ODXType(HasConstraints = true)]
    public class TMsgStructUserGiftArtifact : TMsgStructUserGift
    {
        /// <summary>
        /// An int artifact reference with a not-null artifact constraint, not an embedded object.
        /// </summary>
        [ODXConstraintIsArtifactNotNull(Tip = "Artifact")]
        [ODXPropertyOrField(IsMandatory = true)]
        public int Artifact;

    }
}
