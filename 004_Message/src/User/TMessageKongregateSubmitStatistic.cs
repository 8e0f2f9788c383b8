using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Submit statistic for a given user.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageKongregateSubmitStatistic : TMessage
    {
        /// <summary>
        /// Private key from kongregate.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public string GameAccessToken;

        /// <summary>
        /// Key of the statistic.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public string Key;

        /// <summary>
        /// Value of the statistic.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public int Value;
    }
}
