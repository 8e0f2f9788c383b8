using Common.ODX;
using Common.Protocol;
using System;

namespace Message.User
{
    /// <summary>
    /// Consume kongregate purchases and send the diamonds.
    /// Version 5.36.4
    /// </summary>
    [ODXType(HasConstraints = true)]
	public class TMessageConsumeKongregateInventory : TMessage
	{
        /// <summary>
        /// Mandatory, so a message without this token fails the ODX mandatory-field check before
        /// any purchase is consumed.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = true)]
        public string GameAccessToken;

        /// <summary>
        /// Carries which client API sent the token; mandatory, so a false value must still be sent
        /// explicitly.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = true)]
        public bool IsUnity;
    }
}
