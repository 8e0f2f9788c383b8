/*
 * A TSuper record holding a language id, a string value and a validation flag.
 */
using System;
using Common.ODX;


namespace Message.I18N {
public class TMsgI18NValue : TSuper {
    [ODXAttribute]
    public Int32 IdLangage;

    [ODXAttribute]
    public String Value;

    [ODXAttribute]
    public Boolean IsValidated;

    public TMsgI18NValue() { }
  }
}
