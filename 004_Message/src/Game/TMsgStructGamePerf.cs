/*
 * A TSuper record pairing a counter name with a call count and a millisecond figure.
 */
using System;
using Common.ODX;
using Common.Game;


namespace Message.Game {
public class TMsgStructGamePerf : TSuper {
  [ODXAttribute]
  public String Counter;

  [ODXAttribute]
  public Int64 NbCall;

  [ODXAttribute]
  public Double NbMillisec;

  public TMsgStructGamePerf() { }
}
}
