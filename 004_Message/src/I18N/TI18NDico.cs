/*
 * A TSuper record holding a language id and its list of TMsgI18NDicoItem entries.
 */
using System;
using System.Collections.Generic;
using Common.ODX;
using Common.Generic;

namespace Message.I18N {
public class TI18NDico : TSuper {
    [ODXAttribute]
    public Int32 IdLangage;

    [ODXAttribute]
    public TList<TMsgI18NDicoItem> List;

    public TI18NDico() { }
  }
}
