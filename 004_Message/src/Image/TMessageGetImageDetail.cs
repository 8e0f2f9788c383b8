/*
 * Message with one image version's details: its version id, image id and version number, name,
 * keywords, a user id, its size, ARGB values, and a rectangle given by RectX, RectY, RectWidth and
 * RectHeight. Like TMessageGetFX, it opts into caching results for a day and out of logging.
 */
using System;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.Image {
public class TMessageGetImageDetail : TMessage {
    [ODXAttribute]
    public Int32 ImageVerId;

    [ODXAttribute]
    public Int32 ImageId;

    [ODXAttribute]
    public Int32 ImageVersion;

    [ODXAttribute]
    public String Name;

    [ODXAttribute]
    public String KeyWords;

    [ODXAttribute]
    public Int32 IdUser;

    [ODXAttribute]
    public Int32 SizeX;

    [ODXAttribute]
    public Int32 SizeY;

    //ARGB
    [ODXAttribute]
    public Int32 A;

    [ODXAttribute]
    public Int32 R;

    [ODXAttribute]
    public Int32 G;

    [ODXAttribute]
    public Int32 B;

    [ODXAttribute]
    public Int32 RectX;

    [ODXAttribute]
    public Int32 RectY;

    [ODXAttribute]
    public Int32 RectWidth;

    [ODXAttribute]
    public Int32 RectHeight;

    public TMessageGetImageDetail() { }

    /// <summary>
    /// Sets nine fields. ImageId, ImageVersion, IdUser and the four Rect fields keep their default
    /// of zero.
    /// </summary>
    public TMessageGetImageDetail(Int32 imageVerId, String name, String keyWords, Int32 sizeX, Int32 sizeY, Int32 a, Int32 r, Int32 g, Int32 b) {
      ImageVerId = imageVerId;
      Name = name;
      KeyWords = keyWords;
      SizeX = sizeX;
      SizeY = sizeY;
      A = a;
      R = r;
      G = g;
      B = b;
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
