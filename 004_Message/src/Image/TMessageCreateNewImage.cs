/*
 * Message describing a new image: a name, keywords, a size given by SizeX and SizeY, integer A, R,
 * G and B values, and a raw byte array.
 */
using System;
using Common.ODX;
using Common.Protocol;

namespace Message.Image {
public class TMessageCreateNewImage : TMessage {
    [ODXAttribute]
    public String Name;

    [ODXAttribute]
    public String KeyWords;

    [ODXAttribute]
    public Int32 SizeX;

    [ODXAttribute]
    public Int32 SizeY;

    [ODXAttribute]
    public Int32 A;

    [ODXAttribute]
    public Int32 R;

    [ODXAttribute]
    public Int32 G;

    [ODXAttribute]
    public Int32 B;

    [ODXAttribute]
    public Byte[] BinaryData;

    public TMessageCreateNewImage() { }

    /// <summary>
    /// Sets all nine fields. The byte array reference is stored as passed, not copied, so later
    /// changes to the caller's array show through.
    /// </summary>
    public TMessageCreateNewImage(String name, String keyWords, Int32 sizeX, Int32 sizeY, Int32 a, Int32 r, Int32 g, Int32 b, Byte[] binaryData) {
      Name = name;
      KeyWords = keyWords;
      SizeX = sizeX;
      SizeY = sizeY;
      A = a;
      R = r;
      G = g;
      B = b;
      BinaryData = binaryData;
    }
  }
}
