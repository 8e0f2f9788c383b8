/*
 * High-score entry for one map version: an XP value, a user login and the DateEnd timestamp.
 */
using Common.Generic;
using Common.Protocol;
using Common.ODX;
using System;

namespace Message.Map
{
    public class TMessageGetHighScore : TMessage
    {
        [ODX]
        public int IdMapVer;

        [ODX]
        public int XP;

        [ODX]
        public String UserLogin;

        [ODX]
        public DateTime DateEnd;

    } // TMessageGetHighScore
}
