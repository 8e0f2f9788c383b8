/*
 * Message naming a source image version, together with the name and keywords to give a copy of it.
 */
using System;
using Common.ODX;
using Common.Protocol;

namespace Message.Image {
public class TMessageCreateCopyImage : TMessage {
    [ODXAttribute]
    public String Name;

    [ODXAttribute]
    public String KeyWords;

    [ODXAttribute]
    public Int32 IdImageVerSource;

    public TMessageCreateCopyImage() { }

    /// <summary>
    /// Sets all three fields. The argument order matches the order of the fields.
    /// </summary>
    public TMessageCreateCopyImage(String name, String keyWords, Int32 idImageVerSource) {
      Name = name;
      KeyWords = keyWords;
      IdImageVerSource = idImageVerSource;
    }
  }
}
