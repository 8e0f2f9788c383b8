/*
 * Message whose only own field is the map version id IdMapVer.
 */
using System;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.Game {
public class TMessageCreateGame : TMessage {

    [ODXAttribute]
    public Int32 IdMapVer;

    public TMessageCreateGame() { }
  }
}
