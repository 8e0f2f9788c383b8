/*
 * Wraps the TODX singleton's serializer for three forms: verbose binary, text turned into UTF-8
 * bytes, and a one-line string. Text methods build a new TODXSerializer for each call with the
 * isVerbose flag. List methods convert between TList<TSuper> and TList<T> element by element. A
 * hand-written Base64 encoder and a UTF-8 helper can write into a buffer supplied by the caller;
 * both return null when that buffer was used and a new array when it was not.
 * ApproximateSizeOfInstance estimates an instance's size from its field types by reflection.
 */
using System;
using System.Linq;
using System.Text;
using Common.Base;
using Common.ODX;
using Common.Geom;
using Common.Generic;
using Common.Unit;
using Common.World;

namespace Common.Helper
{
    /// <summary>
    /// Helper class to manage serialization
    /// </summary>
    public class THelperSerialize
    {
        #region Deserialize Byte
        public static TList<T> DeserializeListVerboseBinary<T>(byte[] binary)
            where T : class
        {
            // Elements are cast with as, so any element that is not a T lands in the result as
            // null rather than throwing. The result keeps the count and order of the deserialized
            // list.
            TList<TSuper> list = TODX.GetSingleton().DeserializeVerboseBinary(binary, binary.Length);
            TList<T> result = new TList<T>(list.Count);
            foreach (TSuper super in list)
            {
                result.Add(super as T);
            }
            return result;
        }

        /// <summary>
        /// Thin forwards to TODX.GetSingleton() with no extra handling; the capacity overloads pass
        /// their capacity through unchanged.
        /// </summary>
        public static byte[] SerializeVerboseBinary(TSuper super)
        {
            return TODX.GetSingleton().SerializeVerboseBinary(super);
        }
        public static byte[] SerializeVerboseBinary(TSuper super, int capacity)
        {
            return TODX.GetSingleton().SerializeVerboseBinary(super, capacity);
        }
        public static byte[] SerializeVerboseBinary(TList<TSuper> list)
        {
            return TODX.GetSingleton().SerializeVerboseBinary(list);
        }
        public static byte[] SerializeVerboseBinary(TList<TSuper> list, int capacity)
        {
            return TODX.GetSingleton().SerializeVerboseBinary(list, capacity);
        }
        public static T DeserializeVerboseBinary<T>(byte[] binary)
            where T : TSuper
        {
            return TODX.GetSingleton().DeserializeVerboseBinary<T>(binary);
        }
        #endregion

        #region Serialize from object to byte
        /// <summary>
        /// Encodes the text form as UTF-8; Deserialize&lt;T&gt;(byte[], bool) decodes it back the
        /// same way.
        /// </summary>
        public static byte[] Serialize(TSuper super, bool isVerbose)
        {
            string value = SerializeToString(super, isVerbose);
            byte[] result = System.Text.Encoding.UTF8.GetBytes(value);
            return result;
        }
        public static string SerializeToString(TSuper super, bool isVerbose)
        {
            string value = TODX.GetSingleton().SerializeObjectToString(super, new TODXSerializer(TODX.GetSingleton(), isVerbose));
            return value;
        }
        #endregion

        #region Deserialize from byte to object
        public static T Deserialize<T>(byte[] binary, bool isVerbose)
            where T : TSuper
        {
            // Decodes the whole array as UTF-8 and parses the result as text.
            string jsonString = System.Text.Encoding.UTF8.GetString(binary, 0, binary.Length);
            return Deserialize<T>(jsonString, isVerbose);
        }
        public static T Deserialize<T>(string text, bool isVerbose)
           where T : TSuper
        {
            TList<string> lineNumbers;
            // Only the first deserialized object is returned; the list written into lineNumbers is
            // not used here.
            TList<TSuper> list = TODX.GetSingleton().DeserializeObjectListFromString(text, out lineNumbers, new TODXSerializer(TODX.GetSingleton(), isVerbose));
            return list[0] as T;
        }

        public static TList<T> DeserializeList<T>(byte[] binary, bool isVerbose)
            where T : class
        {
            string jsonString = System.Text.Encoding.UTF8.GetString(binary, 0, binary.Length);
            TList<string> lineNumbers;
            // Non-T elements become null in the result, as in DeserializeListVerboseBinary.
            TList<TSuper> list = TODX.GetSingleton().DeserializeObjectListFromString(jsonString, out lineNumbers, new TODXSerializer(TODX.GetSingleton(), isVerbose));
            TList<T> result = new TList<T>(list.Count);
            foreach (TSuper super in list)
            {
                result.Add(super as T);
            }
            return result;
        }
        public static T Deserialize_IFP<T>(byte[] binary, bool isVerbose, out TList<string> errorList)
            where T : TSuper
        {
            string jsonString = System.Text.Encoding.UTF8.GetString(binary, 0, binary.Length);
            return Deserialize_IFP<T>(jsonString, isVerbose, out errorList);
        }
        public static T Deserialize_IFP<T>(string text, bool isVerbose, out TList<string> errorList)
            where T : TSuper
        {
            // Any entry in errorList makes the result default(T), which is null for these class
            // types, even if some objects were read.
            TList<TSuper> list = TODX.GetSingleton().DeserializeObjectListFromString(text, out errorList, new TODXSerializer(TODX.GetSingleton(), isVerbose));
            if (errorList.Count == 0)
            {
                return list[0] as T;
            }
            return default(T);
        }
        #endregion
        
        #region Serialize list to byte
        public static byte[] Serialize(TList<TSuper> list, bool isVerbose)
        {
            string stringValue = TODX.GetSingleton().SerializeObjectListToString(list, new TODXSerializer(TODX.GetSingleton(), isVerbose));
            byte[] result = System.Text.Encoding.UTF8.GetBytes(stringValue);
            return result;
        }
        public static byte[] SerializeList<T>(TList<T> list, bool isVerbose)
            where T : TSuper
        {
            // Copies into a TList<TSuper> with the same capacity, because Serialize takes that
            // list type.
            TList<TSuper> listSuper = new TList<TSuper>(list.Count);
            foreach (T value in list)
            {
                listSuper.Add(value);
            }
            return Serialize(listSuper, isVerbose);
        }
        #endregion

        #region Base64
        /// <summary>
        /// Convert a six bit integer to a character (used in Base64) Base64 chars are = [A..Z] [a..z] [0..9] [+] [/]
        /// </summary>
        private static byte SixBitToChar(byte b)
        {
            // Maps 0..25 to A..Z, 26..51 to a..z, 52..61 to 0..9, 62 to '+', and any higher value
            // to '/'.
            if (b < 26)
            {
                return (byte)('A' + b);
            }
            else if (b < 52)
            {
                return (byte)((b - 26) + 'a');
            }
            else if (b < 62)
            {
                return (byte)((b - 52) + '0');
            }
            else if (b == 62)
            {
                return (byte)'+';
            }
            else // if (b == 63)
            {
                return (byte)'/';
            }
        }
        private static byte CharToSixBit(byte c)
        {
            // Inverse of SixBitToChar; any byte outside A..Z, a..z, 0..9 and '+', including the
            // padding '=', returns 63.
            if (c >= 'A' && c <= 'Z')
            {
                return (byte)(c - 'A');
            }
            else if (c >= 'a' && c <= 'z')
            {
                return (byte)(c - 'a' + 26);
            }
            else if (c >= '0' && c <= '9')
            {
                return (byte)(c - '0' + 52);
            }
            else if (c == '+')
            {
                return 62;
            }
            else // '/'
            {
                return 63;
            }
        }
        /// <summary>
        /// ConvertToBase64ThenUTF8
        /// </summary>
        public static byte[] ToBase64ThenUTF8(byte[] data, byte[] bufferOrNull, int length2, out int length)
        {
            // A null data array or a zero length2 returns null with length 0. Otherwise length2
            // bytes of data are encoded, and length becomes the output size.
            length = data == null ? 0 : length2;
            if (length == 0)
            {
                return null;
            }
            // nByteToAdd is the number of zero bytes that pad the last 3-byte group. For 5 bytes,
            // 5 % 3 = 2 gives 1 byte of padding; 4 bytes give 2.
            int nByteToAdd = length % 3;
            if (nByteToAdd > 0)
            {
                nByteToAdd = 3 - nByteToAdd;
            }

            // Ceiling of length / 3 without floating point: 5 bytes give (4 / 3) + 1 = 2 blocks,
            // so 8 output characters.
            int nBase64Block = ((length - 1) / 3) + 1;

            byte[] newBufferOrNull = null;
            length = nBase64Block * 4;
            // The caller's buffer is used when it holds at least the output size. Only a newly
            // allocated buffer is returned, so a null return means the result is in bufferOrNull.
            if (bufferOrNull == null || bufferOrNull.Length < length)
            {

                bufferOrNull = new byte[length];
                newBufferOrNull = bufferOrNull;
            }
            for (int i = 0; i < nBase64Block; i++)
            {
                bool isLast = (i == nBase64Block - 1);
                bool isLast2Char = false;
                bool isLast1Char = false;
                if (isLast)
                {
                    // One padding byte zeroes byte3 and writes '=' last; two padding bytes also
                    // zero byte2 and write '=' in the third position.
                    isLast2Char = (nByteToAdd == 2);
                    isLast1Char = (nByteToAdd > 0);
                }
                int first = i * 3;
                byte byte1 = data[first];
                byte byte2 = (isLast2Char ? (byte)0 : data[first + 1]);
                byte byte3 = (isLast1Char ? (byte)0 : data[first + 2]);
                // Splits 24 bits into four 6-bit values, reusing bb2 as a temporary for the bits
                // carried between bytes. For 'M', 'a', 'n' (77, 97, 110), the values are 19, 22, 5
                // and 46, written as T, W, F, u.
                byte bb1 = (byte)((byte1 & 0xFC) >> 2); // take the 6 first bits of byte 1
                byte bb2 = (byte)((byte1 & 0x03) << 4); // take the 2 last bits of byte 1
                byte bb3 = (byte)((byte2 & 0xF0) >> 4); // take the 4 first bits of byte 2
                bb3 += bb2;
                bb2 = (byte)((byte2 & 0x0F) << 2); // take the 4 last bits of byte 2
                byte bb4 = (byte)((byte3 & 0xC0) >> 6); // take the 2 first bits of byte 3
                bb4 += bb2;
                byte bb5 = (byte)(byte3 & 0x3F); // take the 6 last bits of byte 3

                first = i * 4;
                bufferOrNull[first] = SixBitToChar(bb1);
                bufferOrNull[first + 1] = SixBitToChar(bb3);
                bufferOrNull[first + 2] = (isLast2Char ? (byte)'=' : SixBitToChar(bb4));
                bufferOrNull[first + 3] = (isLast1Char ? (byte)'=' : SixBitToChar(bb5));
            }

            return newBufferOrNull;
        }
        #endregion

        #region UTF8
        public static byte[] ToUTF8(string str, byte[] bufferOrNull, out int length)
        {
            // Without a buffer, or with one smaller than UTF-8's worst-case size for str.Length
            // characters, a new array is returned even if the actual bytes would fit.
            if (bufferOrNull == null)
            {
                byte[] result = System.Text.Encoding.UTF8.GetBytes(str);
                length = result.Length;
                return result;
            }
            int maxCount = System.Text.Encoding.UTF8.GetMaxByteCount(str.Length);
            if (bufferOrNull.Length < maxCount)
            {
                byte[] result = System.Text.Encoding.UTF8.GetBytes(str);
                length = result.Length;
                return result;
            }
            // Encodes into the caller's buffer from index 0; the null return tells the caller to
            // read length bytes from that buffer.
            length = System.Text.Encoding.UTF8.GetBytes(str, 0, str.Length, bufferOrNull, 0);
            return null;
        }
        #endregion

        public static string SerializeOneLine(TSuper super)
        {
            // Uses the one-line encoder instead of a TODXSerializer, so there is no verbose flag.
            return TODX.GetSingleton().SerializeObjectToString(super, new TODXEncoderAsStringOneLine());
        }

        /// <summary>
        /// ApproximateSizeOfInstance: return the number of bytes used to store an instance of the type
        /// </summary>
        public static int ApproximateSizeOfInstance(Type type)
        {
            int result = 0;
            // Includes public and non-public instance fields; each is costed by its type, and the
            // total is then rounded and given a fixed overhead.
            System.Reflection.FieldInfo[] fieldInfo = type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            foreach (System.Reflection.FieldInfo info in fieldInfo)
            {
                if (info.FieldType.IsArray)
                {
                    result += 4; // Because it is a reference
                }
                else if (info.FieldType.IsValueType)
                {
                    if (info.FieldType == typeof(int))
                    {
                        result += 4;
                    }
                    else if (info.FieldType == typeof(long))
                    {
                        result += 8;
                    }
                    else if (info.FieldType == typeof(double))
                    {
                        result += 8;
                    }
                    else if (info.FieldType == typeof(bool))
                    {
                        result += 1;
                    }
                    else if (info.FieldType == typeof(string))
                    {
                        result += 8; // Because of Struct overhead
                    }
                    else if (info.FieldType == typeof(System.DateTime))
                    {
                        result += 8;
                    }
                    else if (info.FieldType == typeof(TVector2D))
                    {
                        result += 8;
                    }
                    else if (info.FieldType == typeof(TColor))
                    {
                        result += 4;
                    }
                    else
                    {
                        // Any value type not listed above counts 16 bytes.
                        result += 16;
                    }
                }
                else
                {
                    result += 4; // Because it is a reference
                }
            }
            // Worked example: an int, a bool and a reference sum to 9, round up to 12, and then
            // the overhead makes 20.
            if (result % 4 != 0) // PC have Int as mem granularity
            {
                // To avoid memory alignment adjustment
                result += 4 - result % 4;
            }
            result += 8 + 0; // To take into account the overhead (8 bytes)

            return result;
        }
    }
}
