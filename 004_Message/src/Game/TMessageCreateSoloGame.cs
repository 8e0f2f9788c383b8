/*
 * Message with an avatar id, a map version id, a game id and an integer difficulty, each tagged
 * with ODXAttribute.
 */
using System;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Common.Game;

namespace Message.Game {
public class TMessageCreateSoloGame : TMessage {
    [ODXAttribute]
    public Int32 IdAvatar;

    [ODXAttribute]
    public Int32 IdMapVer;

    [ODXAttribute]
    public Int32 IdGame;

    [ODXAttribute]
    public Int32 Difficulty;

    public TMessageCreateSoloGame() { }
  }
}
