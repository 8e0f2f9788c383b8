/*
 * A TSuper record for one dictionary item: an id, a key, a value, an IsOK flag and an integer
 * campaign mask.
 */
using System;
using Common.ODX;


namespace Message.I18N {
public class TMsgI18NDicoItem : TSuper {
    [ODXAttribute]
    public Int32 Id;

    [ODXAttribute]
    public String Key;

    [ODXAttribute]
    public String Value;

    [ODXAttribute]
    public Boolean IsOK;

    [ODXAttribute]
    public Int32 CampaignMask;
    public TMsgI18NDicoItem() { }
  }
}
