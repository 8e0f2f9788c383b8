/*
 * States of a search-and-follow-path command; Nothing is zero, the default value.
 */
using Common.Generic;

namespace Common.CommandIAClient
{
    public enum ECommandSearchAndFollowPathState
    {
        Nothing,
        Searching,
        Moving,
        Paused,
        MovingAndSearching
    }
}
