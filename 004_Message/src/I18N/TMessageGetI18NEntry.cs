/*
 * Message pairing an entry id with one TMsgI18NEntry record.
 */
using System;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.I18N {
public class TMessageGetI18NEntry : TMessage {
    [ODXAttribute]
    public Int32 Id;

    [ODXAttribute]
    public TMsgI18NEntry Entry;

    public TMessageGetI18NEntry() { }
  }
}
