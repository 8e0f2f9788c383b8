/*
 * A TSuper record that pairs an FX version id with a TSaveTimeInterval.
 */
using System;
using Common.ODX;
using Common.CommandBase;

namespace Message.FX {
public class TMsgStructFXTimeInterval : TSuper {
    [ODXAttribute]
    public Int32 IdFXVer;

    [ODXAttribute]
    public TSaveTimeInterval TimeInterval;

    public TMsgStructFXTimeInterval() { }

    /// <summary>
    /// The id argument becomes IdFXVer.
    /// </summary>
    public TMsgStructFXTimeInterval(Int32 id, TSaveTimeInterval saveTimeInterval) {
      IdFXVer = id;
      TimeInterval = saveTimeInterval;
    }
  }
}
