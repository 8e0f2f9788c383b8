/*
 * Carries an FX version's id, name, keywords and dependency list, the FX as a byte array and a
 * time interval, each tagged with ODXAttribute.
 */
using System;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Common.CommandBase;

namespace Message.FX {
public class TMessageUpdateFX : TMessage {
    [ODXAttribute]
    public Int32 IdFXVer;

    [ODXAttribute]
    public String Name;

    [ODXAttribute]
    public String KeyWords;

    [ODXAttribute]
    public TList<TMsgStructFXDepend> Depends;

    [ODXAttribute]
    public Byte[] SerializedFXAsODX;

    [ODXAttribute]
    public TSaveTimeInterval TimeInterval;

    public TMessageUpdateFX() { }

    /// <summary>
    /// Sets four fields. SerializedFXAsODX and TimeInterval keep their defaults unless they are
    /// assigned afterwards.
    /// </summary>
    public TMessageUpdateFX(Int32 idFXVer, String name, String keyWords, TList<TMsgStructFXDepend> depends) {
      IdFXVer = idFXVer;
      Name = name;
      KeyWords = keyWords;
      Depends = depends;
    }
  }
}
