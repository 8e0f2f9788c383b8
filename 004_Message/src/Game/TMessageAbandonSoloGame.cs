/*
 * Message naming a game by IdGame, together with a length in seconds held as a Double.
 */
using System;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Common.Game;

namespace Message.Game {
public class TMessageAbandonSoloGame : TMessage {
    [ODXAttribute]
    public Int32 IdGame;

    [ODXAttribute]
    public Double LengthInSeconds;

    public TMessageAbandonSoloGame() { }
  }
}
