/*
 * Message carrying a game's id, its length in seconds and a user-state id, plus XP data: an XP
 * amount, the old and new levels, and the XP needed for the next level.
 */
using System;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Common.Game;

namespace Message.Game {
public class TMessageSaveSinglePlayerGameStats : TMessage {
    [ODXAttribute]
    public Int32 IdGame;

    [ODXAttribute]
    public Double LengthInSeconds;

    [ODXAttribute]
    public Int32 IdGameUserState;

    //XP
    [ODXAttribute]
    public Int32 XP;
    [ODXAttribute]
    public Int32 OldLevel;
    [ODXAttribute]
    public Int32 NewLevel;
    [ODXAttribute]
    public Int32 NeededXPForNextLevel;

    public TMessageSaveSinglePlayerGameStats() { }
  }
}
