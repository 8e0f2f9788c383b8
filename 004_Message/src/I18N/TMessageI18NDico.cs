/*
 * Message holding a list of TI18NDico records, under ListOfAllLanguages.
 */
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.I18N {
public class TMessageI18NDico : TMessage {

    [ODXAttribute]
    public TList<TI18NDico> ListOfAllLanguages;

    public TMessageI18NDico(){}
  }
}
