/*
 * A TSuper record pairing an FX version id with animation, image and sound version ids.
 * TMessageGetFX and TMessageUpdateFX carry lists of it.
 */
using System;
using Common.ODX;

namespace Message.FX {
public class TMsgStructFXDepend : TSuper {
    [ODXAttribute]
    public Int32 IdFXVer;

    [ODXAttribute]
    public Int32 IdAnimationVer;

    [ODXAttribute]
    public Int32 IdImageVer;

    [ODXAttribute]
    public Int32 IdSoundVer;

    public TMsgStructFXDepend() { }

    /// <summary>
    /// Each argument maps onto the field of the same name, in the same order.
    /// </summary>
    public TMsgStructFXDepend(Int32 idFXVer, Int32 idAnimationVer, Int32 idImageVer, Int32 idSoundVer) {
      IdFXVer = idFXVer;
      IdAnimationVer = idAnimationVer;
      IdImageVer = idImageVer;
      IdSoundVer = idSoundVer;
    }
  }
}
