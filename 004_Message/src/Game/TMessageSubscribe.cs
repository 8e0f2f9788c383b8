/*
 * Message with no fields of its own beyond what TMessage holds.
 */
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Message.Game;

namespace Message.Game {
public class TMessageSubscribe : TMessage {
    public TMessageSubscribe() { }
  }
}
