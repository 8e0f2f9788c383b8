using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Used to exchange various data through an API (free platform).
    /// </summary>
    /// <remarks>
    /// Version 5.25.0, used with awardpages API.
    /// </remarks>
    [ODXType(HasConstraints = true)]
    public class TMessageFreeData : TMessage
    {
        /// <summary>
        /// All six fields up to ResolutionY are mandatory; FreeData, URL and VersionKey are
        /// optional.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = true)]
        public string UniqueKey;

        [ODXPropertyOrField(IsMandatory = true)]
        public string System;

        [ODXPropertyOrField(IsMandatory = true)]
        public int IdCampaign;

        [ODXPropertyOrField(IsMandatory = true)]
        public string DeviceType;

        [ODXPropertyOrField(IsMandatory = true)]
        public int ResolutionX;

        [ODXPropertyOrField(IsMandatory = true)]
        public int ResolutionY;

        /// <summary>
        /// Optional and may be null; GetValueByKey_IFP treats null as no entries.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = false)]
        public TList<TMsgStructKeyValue> FreeData;

        [ODXPropertyOrField(IsMandatory = false)]
        public string URL;

        [ODXPropertyOrField(IsMandatory = false)]
        public int VersionKey;

        /// <summary>
        /// Get a Key/Value structure based on its key in the list.
        /// </summary>
        /// <param name="key">Key value of item to find.</param>
        public TMsgStructKeyValue GetValueByKey_IFP(string key)
        {
            // A null list returns null rather than throwing.
            if (FreeData != null)
            {
                // Linear scan in list order; with duplicate keys the first matching entry wins.
                foreach (TMsgStructKeyValue keyValue in FreeData)
                {
                    // Ordinal, case-sensitive string comparison; a null key matches only an entry
                    // whose Key is null.
                    if (keyValue.Key == key) return keyValue;
                }
            }

            // Null means not found; callers must test for it before reading Value.
            return null;
        }
    }
}
