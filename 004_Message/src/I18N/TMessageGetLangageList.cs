/*
 * Message whose only field is a list of TMsgLangage records.
 */
using System.Collections.Generic;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.I18N {
public class TMessageGetLangageList : TMessage {
    [ODXAttribute]
    public TList<TMsgLangage> List;

    public TMessageGetLangageList() { }
  }
}
