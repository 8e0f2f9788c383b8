/*
 * Message whose one field is a list of TMsgStructImageGroupItem records.
 */
using System.Collections.Generic;
using Common.Generic;
using Common.ODX;
using Common.Protocol;


namespace Message.Image {
public class TMessageImageGroup : TMessage {

    [ODXAttribute]
    public TList<TMsgStructImageGroupItem> List;

    public TMessageImageGroup() { }
  }
}
