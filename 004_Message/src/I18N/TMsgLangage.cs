/*
 * A TSuper record for a language: an id, a Code2 string, a name, an image version id and an
 * in-production flag.
 */
using System;
using Common.ODX;


namespace Message.I18N {
public class TMsgLangage : TSuper {
    [ODXAttribute]
    public Int32 Id;

    [ODXAttribute]
    public String Code2;

    [ODXAttribute]
    public String Name;
        
    [ODXAttribute]
    public Int32 IdImageVer;

    [ODXAttribute]
    public Boolean IsInProd;

    public TMsgLangage() { }
  }
}
