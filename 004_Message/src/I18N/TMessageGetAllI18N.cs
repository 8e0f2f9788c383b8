/*
 * Message whose single field is a list of TMsgI18NEntry records.
 */
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.I18N {
public class TMessageGetAllI18N : TMessage {
    [ODXAttribute]
    public TList<TMsgI18NEntry> EntryList;

    public TMessageGetAllI18N() { }
  }
}
