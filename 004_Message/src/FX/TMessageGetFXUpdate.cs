/*
 * Carries an FX version id with three TMsgStructUpdate lists: one for images, one for animations
 * and one for sounds.
 */
using System;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Message.Common;


namespace Message.FX {
public class TMessageGetFXUpdate : TMessage {

    [ODXAttribute]
    public Int32 IdFXVer;

    [ODXAttribute]
    public TList<TMsgStructUpdate> UpdateImageList;

    [ODXAttribute]
    public TList<TMsgStructUpdate> UpdateAnimationList;

    [ODXAttribute]
    public TList<TMsgStructUpdate> UpdateSoundList;

    public TMessageGetFXUpdate() { }

    /// <summary>
    /// Checks only UpdateAnimationList and UpdateImageList, so both must be non-null before this is
    /// called.
    /// </summary>
    public Boolean NeedsUpdate() {
      return UpdateAnimationList.Count > 0 || UpdateImageList.Count > 0;
    }
  }
}
