/*
 * A TSuper record for one entry: an id, a key, a from-code flag, a format string, an integer
 * campaign mask and a list of TMsgI18NValue records.
 */
using System;
using Common.ODX;
using Common.Generic;

namespace Message.I18N {
public class TMsgI18NEntry : TSuper {
    [ODXAttribute]
    public Int32 Id;

    [ODXAttribute]
    public String Key;
    [ODXAttribute]
    public Boolean IsFromCode;
    [ODXAttribute]
    public String StringFormat;

    [ODXAttribute]
    public TList<TMsgI18NValue> ValueList;

    [ODXAttribute]
    public Int32 CampaignMask;

    public TMsgI18NEntry() { }
}
}
