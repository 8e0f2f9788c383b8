/*
 * Message carrying an entry key, a format string, a Boolean saying whether the entry comes from
 * code, and a campaign id.
 */
using System;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.I18N {
public class TMessageCreateI18NEntry_IFNAsync : TMessage {
    [ODXAttribute]
    public String Entry;

    [ODXAttribute]
    public String StringFormat;

    [ODXAttribute]
    public Boolean IsFromCode;

    [ODXAttribute]
    public Int32 IdCampaign;

    public TMessageCreateI18NEntry_IFNAsync() { }
  }
}
