using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Used for automatic release process -- get URL address from server and version key string.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageGetURL: TMessage
    {
        /// <summary>
        /// See TMessageFreeData.UniqueKey, always empty here but for compatibility.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public string UniqueKey;

        /// <summary>
        /// System: Android/IOS/Browser.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public string System;

        /// <summary>
        /// Campaign ID, set to 0 for all campaigns.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public int IdCampaign;

        /// <summary>
        /// Resource URL, usually address of software to download.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public string URL;

        /// <summary>
        /// Used to ensure underlying data version… for exchange and caching.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public int VersionKey;
    }
}
