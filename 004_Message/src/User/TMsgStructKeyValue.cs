/*
 * String key/value pair, used in lists such as TMessageFreeData.FreeData, whose lookup matches Key
 * with ==.
 */
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Contain Key/Value.
    /// </summary>
    [ODXType(HasConstraints = true)]
    public class TMsgStructKeyValue : TSuper
    {
        [ODXPropertyOrField(IsMandatory = true)]
        public string Key;

        [ODXPropertyOrField(IsMandatory = true)]
        public string Value;

        /// <summary>
        /// The parameterless form leaves Key and Value null; the two-argument form sets both.
        /// </summary>
        public TMsgStructKeyValue()
        {
        }

        public TMsgStructKeyValue(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
