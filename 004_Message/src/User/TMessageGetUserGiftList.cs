using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Gift owned by a user.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMsgStructGift: TSuper
    {
        /// <summary>
        /// All three fields are mandatory in every gift entry.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public int IdUserGift;

        /// <summary>
        /// Artifact given by this gift.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public int IdArtifact;

        /// <summary>
        /// Number of that artifact held, e.g. 3 for three copies.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public int Quantity;
    }

    /// <summary>
    /// Get the list of gifts of the user for a campaign.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageGetUserGiftList: TMessage
    {
        /// <summary>
        /// Mandatory; gifts are listed per campaign only.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public int IdCampaign;

        /// <summary>
        /// Return data.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public TList<TMsgStructGift> GiftList;
    }
}
