/*
 * Message carrying an image version's new name, keywords, size, A, R, G and B values and raw
 * bytes, with the version identified by ImageVerId.
 */
using System;
using Common.ODX;
using Common.Protocol;


namespace Message.Image {
public class TMessageUpdateImage : TMessage {
    [ODXAttribute]
    public Int32 ImageVerId;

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

    public TMessageUpdateImage() { }

    /// <summary>
    /// Sets all ten fields. The assignment order differs from the argument order, which has no
    /// effect. The byte array reference is kept as passed, not copied.
    /// </summary>
    public TMessageUpdateImage(Int32 imageVerId, String name, String keyWords, Int32 sizeX, Int32 sizeY, Int32 a, Int32 r, Int32 g, Int32 b, Byte[] binaryData) {
      ImageVerId = imageVerId;
      SizeX = sizeX;
      SizeY = sizeY;
      Name = name;
      KeyWords = keyWords;
      A = a;
      R = r;
      G = g;
      B = b;
      BinaryData = binaryData;
    }
  }
}
