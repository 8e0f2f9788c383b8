using Common.Game;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// To get the ladder for multiplayer game.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMessageGetMultiplayerLadder : TMessage
    {
        /// <summary>
        /// Min pos (starting at 1).
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public int MinRank;

        /// <summary>
        /// Max pos (starting at 1). Set to fewer than MinRank to disable this feature.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = false)]
        public int MaxRank;

        /// <summary>
        /// Returned data, result from query.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=false)]
        public TList<TMsgStructLadder> ResultList;

        /// <summary>
        /// Specific user ladder list.
        /// This is tricky: when user is not in the top X ranking, there is no result for him.
        /// 
        /// You set MinRank and MaxRank for a request on all users, and usually you also set some userIds
        /// inside the SpecificList. Result will then be divided into ResultList, and SpecificList.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = false)]
        public TList<TMsgStructLadder> SpecificList;
    }
}
