/*
 * Message naming an entry id and a language id. Value and IsValidated each come with a Boolean
 * beside them, SetValue and SetIsValidated.
 */
using System;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.I18N {
public class TMessageUpdateI18NValue : TMessage {
    [ODXAttribute]
    public Int32 Id;

    [ODXAttribute]
    public Int32 IdLangage;

    [ODXAttribute]
    public Boolean SetValue;
    [ODXAttribute]
    public String Value;

    [ODXAttribute]
    public Boolean SetIsValidated;
    [ODXAttribute]
    public Boolean IsValidated;

    public TMessageUpdateI18NValue() { }
  }
}
