/*
 * A TMessage subclass holding one FX version's data: identifiers, name, keywords, dependency list,
 * the FX as a string, a time interval and an image version id, each tagged with ODXAttribute. It
 * opts into result caching and out of logging.
 */
using System;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Common.CommandBase;

namespace Message.FX {
public class TMessageGetFX : TMessage {
    [ODXAttribute]
    public Int32 IdFXVer;

    [ODXAttribute]
    public Int32 FXId;

    [ODXAttribute]
    public Int32 FXVersion;

    [ODXAttribute]
    public String Name;

    [ODXAttribute]
    public String KeyWords;

    [ODXAttribute]
    public Int32 IdUser;

    [ODXAttribute]
    public TList<TMsgStructFXDepend> Depends;

    [ODXAttribute]
    public String SerializedFX;

    [ODXAttribute]
    public TSaveTimeInterval TimeInterval;

    [ODXAttribute]
    public Int32 IdImageVer;

    public TMessageGetFX() { }

    /// <summary>
    /// Sets six fields. FXId, FXVersion, IdUser and IdImageVer keep their default of zero.
    /// </summary>
    public TMessageGetFX(Int32 idFXVer, String name, String keyWords, TList<TMsgStructFXDepend> depends, String serializedFX, TSaveTimeInterval timeInterval) {
      IdFXVer = idFXVer;
      Name = name;
      KeyWords = keyWords;
      Depends = depends;
      SerializedFX = serializedFX;
      TimeInterval = timeInterval;
    }

    /// <summary>
    /// Always returns true, with 24 * 60 * 60 = 86400 seconds before expiration.
    /// </summary>
    public override bool IsResultCacheable(out double nbSecondsBeforeExpiration) {
      nbSecondsBeforeExpiration = 24 * 60 * 60; //One day
      return true;
    }
  public override bool DoNotLog {
    get { return true; }
  }
}
}
