/*
 * Turns a list of TSuper objects into a compact byte stream, returned as Base64 text or raw bytes,
 * and rebuilds the list from such a stream. Each object is written in one of two forms. A
 * reference form holds tag 0 plus its ODX key, which is resolved through the ODX database on
 * reading. A full form holds tag 1, the type name, name/value pairs for non-default fields, and an
 * empty name to end it. Field access goes through the TODXTypeData of the object's type, using
 * typed getter/setter tables where they exist and reflection otherwise. Each instance owns a
 * scratch buffer, memory stream and string cache, so it serves one call at a time, and a static
 * pool lets callers reuse instances.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using Common.Geom;
using Common.Generic;
using Common.Base;
using Common.Helper;
using System.Collections;

namespace Common.ODX
{
	public class TODXVerboseSerializer : TSuper
	{
        /// <summary>
        /// Pool of idle serializers; every access in this class locks on the list itself.
        /// </summary>
        static public TList<TODXVerboseSerializer> m_Cache = new TList<TODXVerboseSerializer>();

        /// <summary>
        /// Drops all pooled instances; instances already handed out are unaffected and can still be
        /// returned with AddToCache.
        /// </summary>
        static public void ClearCache()
        {
            lock (m_Cache)
            {
                m_Cache.Clear();
            }
        }

        /// <summary>
        /// Returns the most recently pooled instance, or builds a new one when the pool is empty. A
        /// pooled instance keeps the TODX it was built with, so odx only matters when a new
        /// instance is created.
        /// </summary>
        static public TODXVerboseSerializer CreateOrGetFromCache(TODX odx)
        {
            lock (m_Cache)
            {
                if (m_Cache.Count > 0)
                {
                    return m_Cache.RemoveLastAndReturnIt();
                }
            }
            // Built outside the lock; the new instance joins the pool only once AddToCache is
            // called with it.
            return new TODXVerboseSerializer(odx);
        }

        static public void AddToCache(TODXVerboseSerializer odxVerboseSerializer)
        {
            // The string cache only serves reads during one use, so clearing it keeps pooled
            // instances from holding strings decoded from earlier streams.
            odxVerboseSerializer.m_StringCache.Clear();

            lock (m_Cache)
            {
                m_Cache.Add(odxVerboseSerializer);
            }
        }

        /// <summary>
        /// Source of type metadata and of the ODX database used to resolve objects written as keys.
        /// </summary>
        TODX m_ODX;
        /// <summary>
        /// Scratch buffer shared by string and number reads and writes; it starts at 64 bytes and
        /// is replaced by a larger one whenever a string needs more, never shrunk.
        /// </summary>
        byte[] m_Buffer;
        /// <summary>
        /// Stream reused by Serialize, Deserialize, SerializeBinary and DeserializeBinary; each
        /// clears it first, so a result must be copied out before the next call on this instance.
        /// </summary>
        public MemoryStream m_MemoryStream;
        /// <summary>
        /// Pairs of raw UTF-8 bytes and their decoded string, filled by DeserializeStringWithCache
        /// so repeated type and member names come back as the same string instance.
        /// </summary>
        TList<TPair<byte[], string>> m_StringCache;

        /// <summary>
        /// Private so instances come from CreateOrGetFromCache.
        /// </summary>
        private TODXVerboseSerializer(TODX odx)
        {
            m_ODX = odx;
            m_Buffer = TSuper.AllocByteArray(64);
            m_MemoryStream = new MemoryStream();
            m_StringCache = new TList<TPair<byte[], string>>();
        }

        /// <summary>
        /// Writes the UTF-8 byte count with SerializeInt, then the bytes; "abc" gives a single 3
        /// followed by its three bytes. The empty string writes only a 0 byte, which is the
        /// end-of-members marker.
        /// </summary>
        void SerializeString(string str, Stream stream)
        {
            int length = Encoding.UTF8.GetByteCount(str);
            SerializeInt(length, stream);

            // Sized from GetByteCount rather than str.Length, since non-ASCII characters take more
            // than one byte.
            if (length > m_Buffer.Length)
            {
                m_Buffer = TSuper.AllocByteArray(length);
            }
            Encoding.UTF8.GetBytes(str, 0, str.Length, m_Buffer, 0);
            stream.Write(m_Buffer, 0, length);
        }

        /// <summary>
        /// Reads a length-prefixed UTF-8 string and, when the same bytes were already read on this
        /// instance, returns the string decoded then. The lookup is a linear scan comparing length
        /// and then every byte, so its cost grows with the number of distinct strings read since
        /// the last AddToCache.
        /// </summary>
        string DeserializeStringWithCache(Stream stream)
        {
            int length = DeserializeInt(stream);
            if (length > m_Buffer.Length)
            {
                m_Buffer = TSuper.AllocByteArray(length);
            }
            stream.Read(m_Buffer, 0, length);

            // On le retournera selon la représentation sous forme de byte[]
            foreach (TPair<byte[], string> pair in m_StringCache)
            {
                // Comparing lengths first skips the byte loop for most entries.
                if (pair.First.Length == length)
                {
                    // il faut alors check si c'est le même contenu que les bytes[] du pair
                    bool same = true;
                    for (int i = 0; i < length; ++i)
                    {
                        if (pair.First[i] != m_Buffer[i])
                        {
                            same = false;
                            break;
                        }
                    }
                    if (same)
                    {
                        return pair.Second;
                    }
                }
            }
            string str = Encoding.UTF8.GetString(m_Buffer, 0, length);

            // The bytes are copied because m_Buffer is overwritten by the next read and may be
            // replaced when it grows.
            byte[] onHeapBuffer = TSuper.AllocByteArray(length);
            for (int i = 0; i < length; ++i)
            {
                onHeapBuffer[i] = m_Buffer[i];
            }
            m_StringCache.Add(new TPair<byte[], string>(onHeapBuffer, str));

            return str;
        }

        /// <summary>
        /// Same wire format as DeserializeStringWithCache but without the cache; used for string
        /// field values, while type and member names go through the cached reader.
        /// </summary>
        string DeserializeString(Stream stream)
        {
            int length = DeserializeInt(stream);
            if (length > m_Buffer.Length)
            {
                m_Buffer = TSuper.AllocByteArray(length);
            }
            stream.Read(m_Buffer, 0, length);
            string str = Encoding.UTF8.GetString(m_Buffer, 0, length);
            return str;
        }

        /// <summary>
        /// Two bytes in BitConverter's machine byte order; Convert.ToUInt16 throws
        /// OverflowException outside 0..65535. Used for the 0/1 object tag.
        /// </summary>
        public void SerializeInt16(int integer, Stream stream)
        {
            UInt16 val = Convert.ToUInt16(integer);
            stream.Write(BitConverter.GetBytes(val), 0, 2);
        }

        /// <summary>
        /// Variable-length int with three forms. Values 0..253 take one byte. Values 254..32767
        /// take a 254 marker plus two bytes. Everything else, including every negative value, takes
        /// a 255 marker plus four bytes. Example: 300 gives 254 then the Int16 bytes of 300, and -1
        /// gives 255 then four bytes. DeserializeInt mirrors these cases.
        /// </summary>
        public void SerializeInt(int integer, Stream stream)
        {
            if (integer >= 0 && integer <= 253)
            {
                stream.WriteByte(Convert.ToByte(integer));
            }
            else
            {
                // The lower bound is checked again because negative values also reach this branch
                // and must take the four-byte form.
                if (integer >= 0 && integer <= 0x7fff)
                {
                    stream.WriteByte(254);
                    Int16 val = Convert.ToInt16(integer);
                    stream.Write(BitConverter.GetBytes(val), 0, 2);
                }
                else
                {
                    stream.WriteByte(255);
                    stream.Write(BitConverter.GetBytes(integer), 0, 4);
                }
            }
        }

        /// <summary>
        /// Length via SerializeInt, then the raw bytes; callers skip null arrays before getting
        /// here.
        /// </summary>
        void SerializeByteArray(byte[] array, Stream stream)
        {
            SerializeInt(array.Length, stream);
            stream.Write(array, 0, array.Length);
        }
        /// <summary>
        /// Allocates exactly the stored length; a length of 0 yields an empty array with nothing
        /// read.
        /// </summary>
        byte[] DeserializeByteArray(Stream stream)
        {
            int length = DeserializeInt(stream);
            byte[] output = TSuper.AllocByteArray(length);
            if (length > 0)
            {
                stream.Read(output, 0, length);
            }
            return output;
        }


        /// <summary>
        /// Reads the two-byte object tag written by SerializeInt16, as an unsigned value.
        /// </summary>
        public int DeserializeInt16(Stream stream)
        {
            stream.Read(m_Buffer, 0, 2);
            return BitConverter.ToUInt16(m_Buffer, 0);
        }

        /// <summary>
        /// The marker byte decides the size: 0..253 is the value itself, 254 means a signed 16-bit
        /// value follows, and any other value means a 32-bit value follows.
        /// </summary>
        public int DeserializeInt(Stream stream)
        {
            int b0 = stream.ReadByte();
            if (b0 >= 0 && b0 <= 253)
            {
                return b0;
            }
            else
            {
                if (b0 == 254)
                {
                    stream.Read(m_Buffer, 0, 2);
                    return BitConverter.ToInt16(m_Buffer, 0);
                }
                else
                {
                    stream.Read(m_Buffer, 0, 4);
                    return BitConverter.ToInt32(m_Buffer, 0);
                }
            }
        }

        /// <summary>
        /// Only two forms: 0..254 in one byte, anything else as a 255 marker plus eight bytes. The
        /// one-byte range reaches 254 here because only one marker value is reserved. DateTime
        /// ticks exceed 254 for any time past the first 25.4 microseconds of year 1, so dates take
        /// nine bytes.
        /// </summary>
        void SerializeLong(long longInt, Stream stream)
        {
            if (longInt >= 0 && longInt <= 254)
            {
                stream.WriteByte(Convert.ToByte(longInt));
            }
            else
            {
                stream.WriteByte(255);
                stream.Write(BitConverter.GetBytes(longInt), 0, 8);
            }
        }
        /// <summary>
        /// The marker is held as a long so both the range test and the return need no cast.
        /// </summary>
        long DeserializeLong(Stream stream)
        {
            long b0 = stream.ReadByte();
            if (b0 >= 0 && b0 <= 254)
            {
                return b0;
            }
            else
            {
                stream.Read(m_Buffer, 0, 8);
                return BitConverter.ToInt64(m_Buffer, 0);
            }
        }

        /// <summary>
        /// Eight raw bytes with no compaction; the writer only calls this for non-zero doubles.
        /// </summary>
        void SerializeDouble(double d, Stream stream)
        {
            stream.Write(BitConverter.GetBytes(d), 0, 8);
        }
        double DeserializeDouble(Stream stream)
        {
            stream.Read(m_Buffer, 0, 8);
            return BitConverter.ToDouble(m_Buffer, 0);
        }

        /// <summary>
        /// Takes a double so float callers fit, but stores a 4-byte float, so anything beyond float
        /// precision is lost.
        /// </summary>
        void SerializeSingle(double d, Stream stream)
        {
            float val = (float)d;
            stream.Write(BitConverter.GetBytes(val), 0, 4);
        }
        /// <summary>
        /// Widens the 4-byte float back to double; the vector reader casts it to float again.
        /// </summary>
        double DeserializeSingle(Stream stream)
        {
            stream.Read(m_Buffer, 0, 4);
            float val = BitConverter.ToSingle(m_Buffer, 0);
            return val;
        }

        /// <summary>
        /// Only ticks are stored, so the DateTimeKind is not kept and the value comes back as
        /// Unspecified.
        /// </summary>
        void SerializeDateTime(DateTime dateTime, Stream stream)
        {
            SerializeLong(dateTime.Ticks, stream);
        }
        DateTime DeserializeDateTime(Stream stream)
        {
            long ticks = DeserializeLong(stream);
            DateTime dt = new DateTime(ticks);
            return dt;
        }

        /// <summary>
        /// Reads one object in the format SerializeObject writes. Tag 0 means a reference, and the
        /// result is whatever the ODX database returns for the key. Any other tag is read as a full
        /// object: the type name is read, an instance is created through its TODXTypeData, and
        /// name/value pairs are applied until the empty name. Members missing from the stream keep
        /// the value the created instance has, because the writer omits zeros, false, null and
        /// default values.
        /// </summary>
        TSuper DeserializeObject(Stream stream)
        {
            int idCode = this.DeserializeInt16(stream);

            // soit la gestion de clef ODX
            if (idCode == 0)
            {
                string key = this.DeserializeStringWithCache(stream);
                TSuper obj = m_ODX.ODXDatabase.GetObject(key);
                return obj;
            }

            // soit l'object est sérialisé en chaine

            // on récupère d'abord son type
            string typeName = this.DeserializeStringWithCache(stream);
            TODXTypeData typeData = m_ODX.GetTypeData(typeName);
            TSuper outputObj = typeData.CreateObject<TSuper>(true);

            // Ensuite on lit les membres un par un jusqu'à ce que l'on rencontre un
            // membre particulier de longueur 0, indiquant la fin des membres

            bool haveMoreMember = true;
            while (haveMoreMember)
            {
                // Cached reader, since the same member names repeat for every object of a type.
                string memberName = this.DeserializeStringWithCache(stream);
                if (memberName != "")
                {
                    // The local field type decides how many bytes follow, because the stream has
                    // no per-value type marker. A member name must therefore still map to a field
                    // of the type it had when written.
                    FieldInfo fieldInfo = typeData.GetFieldInfo_IFP(memberName);
                    if (fieldInfo.FieldType == typeof(int))
                    {
                        int val = DeserializeInt(stream);
                        typeData.DicoGetterSetterInt[typeData.GetFieldInfoIndice_IFP(memberName)].Setter(outputObj, val);
                        continue;
                    }
                    if (fieldInfo.FieldType == typeof(long))
                    {
                        fieldInfo.SetValue(outputObj, DeserializeLong(stream));
                        continue;
                    }
                    if (fieldInfo.FieldType == typeof(double))
                    {
                        double val = DeserializeDouble(stream);
                        typeData.DicoGetterSetterDouble[typeData.GetFieldInfoIndice_IFP(memberName)].Setter(outputObj, val);
                        continue;
                    }
                    // Booleans carry no value bytes: the writer emits the name only when the field
                    // is true, so reading the name means true.
                    if (fieldInfo.FieldType == typeof(bool))
                    {
                        typeData.DicoGetterSetterBool[typeData.GetFieldInfoIndice_IFP(memberName)].Setter(outputObj, true);
                        continue;
                    }
                    if (fieldInfo.FieldType == typeof(string))
                    {
                        // Plain reader, so string values are not added to m_StringCache.
                        string str = DeserializeString(stream);
                        fieldInfo.SetValue(outputObj, str);
                        continue;
                    }

                    if (fieldInfo.FieldType == typeof(DateTime))
                    {
                        DateTime dteDate = DeserializeDateTime(stream);
                        fieldInfo.SetValue(outputObj, dteDate);
                        continue;
                    }
                    if (fieldInfo.FieldType == typeof(TVector2D))
                    {
                        TVector2D vector2d = new TVector2D();
                        vector2d.X = (float)DeserializeSingle(stream);
                        vector2d.Y = (float)DeserializeSingle(stream);
                        typeData.DicoGetterSetterVector2D[typeData.GetFieldInfoIndice_IFP(memberName)].Setter(outputObj, vector2d);
                        continue;
                    }

                    if (fieldInfo.FieldType == typeof(TColor))
                    {
                        int colorA = DeserializeInt(stream);
                        int colorR = DeserializeInt(stream);
                        int colorG = DeserializeInt(stream);
                        int colorB = DeserializeInt(stream);

                        TColor color = new TColor(colorA, colorR, colorG, colorB);
                        fieldInfo.SetValue(outputObj, color);
                        continue;
                    }
                    // Every array field is read as a byte array, matching the writer, which casts
                    // array fields to byte[].
                    if (fieldInfo.FieldType.IsArray)
                    {
                        byte[] array = DeserializeByteArray(stream);
                        fieldInfo.SetValue(outputObj, array);
                        continue;
                    }

                    // TList fields are recognised by generic type name. A TList<int> is stored as
                    // one byte blob built by THelperIntList. Any other element type is stored as a
                    // counted list of objects, each read recursively with DeserializeObject.
                    if (fieldInfo.FieldType.Name == "TList`1" && fieldInfo.FieldType.IsGenericType)
                    {
                        if (typeData.GetGenericTypeOfList(fieldInfo) == typeof(int))
                        {
                            byte[] bytes = DeserializeByteArray(stream);
                            TList<int> list = THelperIntList.GetIntListFromBinary(bytes);
                            fieldInfo.SetValue(outputObj, list);
                        }
                        else
                        {
                            TList<TSuper> list = DeserializeObjectList(stream);
                            Type type = typeData.GetGenericTypeOfList(fieldInfo);
                            // A list of the field's own generic type is created and filled through
                            // IList, because the temporary TList<TSuper> cannot be assigned to a
                            // field of another TList type.
                            object list2 = typeData.CreateGenericList(fieldInfo, list.Count);
                            foreach (TSuper obj2 in list)
                            {
                                (list2 as IList).Add(obj2);
                            }
                            fieldInfo.SetValue(outputObj, list2);
                        }
                        continue;
                    }

                    // Any other field type is read as a nested TSuper object, in reference or full
                    // form.
                    TSuper val2 = DeserializeObject(stream);
                    fieldInfo.SetValue(outputObj, val2);                   
                }
                else
                {
                    haveMoreMember = false;
                }
            }
            return outputObj;
        }

        /// <summary>
        /// Writes one object. When ODXName is non-null, only the tag 0 and the key are written and
        /// none of the fields are. Otherwise fields are written in FieldInfoArray order as name
        /// then value, and default values are skipped so that an absent member reads back as the
        /// default.
        /// </summary>
        void SerializeObject(TSuper objectToSave, Stream stream)
        {
            string odxName = objectToSave.ODXName();
            if (odxName != null)
            {
                // Example d'un objet clef ODX sérialisé :

                // int16 : 0x00
                // string : the objectODX key

                this.SerializeInt16(0, stream);
                this.SerializeString(odxName, stream);
                return;
            }

            // Dans le cas où l'on est pas une clef ODX, alors on est un objet que l'on sérialise en extension
            // qui va donc nécessiter de connaître le type afin de le reconstruire a la déserialization.

            TODXTypeData typeData = m_ODX.GetTypeData(objectToSave.GetType());

            // Example d'un objet à sauvegarder :

            // int16 : 0x01
            // string : le nom du type
            // Foreach field, non static
            // 	string : fieldname
            //  valeur
            // string fieldname length 0

            this.SerializeInt16(1, stream);
            // Only the short type name is written, with no namespace, and the reader resolves it
            // with GetTypeData(string).
            this.SerializeString(typeData.Type.Name, stream);

            // The reader looks fields up by name, so the order written here does not bind the
            // reader.
            for (int i = 0; i < typeData.FieldInfoArray.Length; ++i)
            {
                FieldInfo fieldInfo = typeData.FieldInfoArray[i];

                if (fieldInfo.FieldType == typeof(int))
                {
                    // it's an integer
                    int val = typeData.DicoGetterSetterInt[i].Getter(objectToSave);
                    // Zero is skipped, so a zero int costs no bytes.
                    if (val != 0)
                    {
                        this.SerializeString(fieldInfo.Name, stream);
                        this.SerializeInt(val, stream);
                    }
                    continue;
                }
                if (fieldInfo.FieldType == typeof(long))
                {
                    // it's a long
                    long val = Convert.ToInt64(fieldInfo.GetValue(objectToSave));
                    if (val != 0)
                    {
                        this.SerializeString(fieldInfo.Name, stream);
                        this.SerializeLong(val, stream);
                    }
                    continue;
                }

                if (fieldInfo.FieldType == typeof(double))
                {
                    double val = typeData.DicoGetterSetterDouble[i].Getter(objectToSave);
                    if (val != 0)
                    {
                        this.SerializeString(fieldInfo.Name, stream);
                        this.SerializeDouble(val, stream);
                    }
                    continue;
                }

                if (fieldInfo.FieldType == typeof(bool))
                {
                    bool val = typeData.DicoGetterSetterBool[i].Getter(objectToSave);
                    // True writes the name alone; false is omitted entirely.
                    if (val == true)
                    {
                        this.SerializeString(fieldInfo.Name, stream);
                    }
                    continue;
                }

                if (fieldInfo.FieldType == typeof(string))
                {
                    // it's a string
                    object obj = fieldInfo.GetValue(objectToSave);
                    // Null strings are skipped, but an empty string is still written, as its name
                    // plus a zero length, and reads back as "".
                    if (obj != null)
                    {
                        string str = Convert.ToString(obj);
                        if (str != null)
                        {
                            this.SerializeString(fieldInfo.Name, stream);
                            this.SerializeString(str, stream);
                        }
                    }
                    continue;
                }

                if (fieldInfo.FieldType == typeof(DateTime))
                {
                    // it's a DateTime
                    object obj = fieldInfo.GetValue(objectToSave);
                    if (obj != null)
                    {
                        DateTime dteDate = Convert.ToDateTime(obj);
                        // The default DateTime (ticks 0) is skipped, like zero numbers.
                        if (dteDate != default(DateTime))
                        {
                            this.SerializeString(fieldInfo.Name, stream);
                            this.SerializeDateTime(dteDate, stream);
                        }
                    }
                    continue;
                }

                if (fieldInfo.FieldType == typeof(TVector2D))
                {
                    TVector2D vector2d = typeData.DicoGetterSetterVector2D[i].Getter(objectToSave);
                    // Both components go out as 4-byte floats, eight bytes after the name.
                    if (vector2d.IsZero() == false)
                    {
                        this.SerializeString(fieldInfo.Name, stream);

                        this.SerializeSingle(vector2d.X, stream);
                        this.SerializeSingle(vector2d.Y, stream);
                    }
                    continue;
                }

                if (fieldInfo.FieldType == typeof(TColor))
                {
                    TColor colorvalue = (TColor)fieldInfo.GetValue(objectToSave);
                    if (colorvalue.IsZero() == false)
                    {
                        this.SerializeString(fieldInfo.Name, stream);

                        // Each channel goes through SerializeInt, so values 0..253 take one byte
                        // each and 254 or 255 take three.
                        this.SerializeInt(colorvalue.A, stream);
                        this.SerializeInt(colorvalue.R, stream);
                        this.SerializeInt(colorvalue.G, stream);
                        this.SerializeInt(colorvalue.B, stream);
                    }
                    continue;
                }

                if (fieldInfo.FieldType.IsArray)
                {
                    // Array fields are expected to be byte[]; for any other array type the cast
                    // throws InvalidCastException.
                    byte[] bArray = (byte[])fieldInfo.GetValue(objectToSave);
                    if (bArray != null)
                    {
                        this.SerializeString(fieldInfo.Name, stream);
                        this.SerializeByteArray(bArray, stream);
                    }
                    continue;
                }

                // A null list is omitted; an empty list is still written, as its name plus a zero
                // count or an empty blob.
                if (fieldInfo.FieldType.Name == "TList`1" && fieldInfo.FieldType.IsGenericType)
                {
                    IList listobj = fieldInfo.GetValue(objectToSave) as IList;
                    if (listobj != null)
                    {
                        if (typeData.GetGenericTypeOfList(fieldInfo) == typeof(int))
                        {
                            this.SerializeString(fieldInfo.Name, stream);
                            byte[] array = THelperIntList.GetIntListAsBinary(listobj as TList<int>);
                            SerializeByteArray(array, stream);
                        }
                        else
                        {
                            this.SerializeString(fieldInfo.Name, stream);
                            // Elements are written with SerializeObject, so each may be a
                            // reference or a full object.
                            SerializeObjectList(listobj, stream);
                        }
                    }
                    continue;
                }

                // Remaining fields are treated as TSuper; a value of another type becomes null
                // through the as cast and is skipped.
                TSuper value = fieldInfo.GetValue(objectToSave) as TSuper;
                if (value != null)
                {
                    this.SerializeString(fieldInfo.Name, stream);
                    this.SerializeObject(value, stream);
                }
            }
            
            // Fin de l'objet sérialisé :
            this.SerializeString("", stream);
        }

        /// <summary>
        /// Reads the count written by SerializeObjectList, then that many objects, into a list
        /// pre-sized to the count.
        /// </summary>
        TList<TSuper> DeserializeObjectList(Stream stream)
        {
            int nb = this.DeserializeInt(stream);
            TList<TSuper> outList = new TList<TSuper>(nb);
            for (int i = 0; i < nb; ++i)
            {
                TSuper obj = DeserializeObject(stream);
                outList.Add(obj);
            }
            return outList;
        }

        /// <summary>
        /// Writes the count, then each element with SerializeObject; elements are expected to be
        /// TSuper instances.
        /// </summary>
        void SerializeObjectList(IList list, Stream stream)
        {
            this.SerializeInt(list.Count, stream);
            for (int i = 0; i < list.Count; ++i)
            {
                object val = list[i];
                TSuper obj = val as TSuper;
                this.SerializeObject(obj, stream);
            }
        }

        /// <summary>
        /// Truncates and rewinds the shared stream, writes the list, and returns the bytes as
        /// Base64 text.
        /// </summary>
        public string Serialize(TList<TSuper> list)
        {
            m_MemoryStream.SetLength(0);
            m_MemoryStream.Seek(0, SeekOrigin.Begin);
            SerializeObjectList(list, m_MemoryStream);

            byte[] output = m_MemoryStream.ToArray();
            string str = Convert.ToBase64String(output);

            return str;
        }

        /// <summary>
        /// Decodes the Base64 text, copies the bytes into the shared stream, rewinds it, and reads
        /// the list. Invalid Base64 makes Convert throw FormatException before the stream is
        /// touched.
        /// </summary>
        public TList<TSuper> Deserialize(string input)
        {
            byte[] output = Convert.FromBase64String(input);

            m_MemoryStream.SetLength(0);
            m_MemoryStream.Seek(0, SeekOrigin.Begin);
            m_MemoryStream.Write(output, 0, output.Length);
            m_MemoryStream.Seek(0, SeekOrigin.Begin);

            TList<TSuper> list = DeserializeObjectList(m_MemoryStream);
            return list;
        }

        /// <summary>
        /// When the caller's buffer is large enough, the bytes are copied into it, null is
        /// returned, and length tells how many bytes are valid. Otherwise a new array of exact size
        /// is returned. Example: a 100-byte result with a 128-byte buffer fills its first 100 bytes
        /// and returns null.
        /// </summary>
        public byte[] SerializeBinary(TList<TSuper> list, byte[] bufferOrNull, out int length)
        {
            m_MemoryStream.SetLength(0);
            m_MemoryStream.Seek(0, SeekOrigin.Begin);
            SerializeObjectList(list, m_MemoryStream);

            if ((bufferOrNull != null) && (bufferOrNull.Length >= m_MemoryStream.Length))
            {
                length = (int)m_MemoryStream.Length;
                // Writing left the position at the end, so it is rewound before Read copies the
                // bytes out.
                m_MemoryStream.Seek(0, SeekOrigin.Begin);
                m_MemoryStream.Read(bufferOrNull, 0, length);
                return null;
            }

            byte[] output = m_MemoryStream.ToArray();
            length = output.Length;
            return output;
        }

        /// <summary>
        /// Same contract as the other overload. When the shared stream's capacity is below the
        /// requested one, a new stream with that capacity is used for this call only and is not
        /// kept.
        /// </summary>
        public byte[] SerializeBinary(TList<TSuper> list, byte[] bufferOrNull, int capacity, out int length)
        {
            int cap = m_MemoryStream.Capacity;
            MemoryStream memStream = m_MemoryStream;
            if (cap < capacity)
            {
                memStream = new MemoryStream(capacity);
            }
            memStream.SetLength(0);
            memStream.Seek(0, SeekOrigin.Begin);
            SerializeObjectList(list, memStream);

            if ((bufferOrNull != null) && (bufferOrNull.Length >= memStream.Length))
            {
                length = (int)memStream.Length;
                memStream.Seek(0, SeekOrigin.Begin);
                memStream.Read(bufferOrNull, 0, length);
                return null;
            }

            byte[] output = memStream.ToArray();
            length = output.Length;
            return output;
        }

        /// <summary>
        /// Only the first length bytes of input are used, so a buffer filled by SerializeBinary can
        /// be passed back with the length it returned.
        /// </summary>
        public TList<TSuper> DeserializeBinary(byte[] input, int length)
        {
            m_MemoryStream.SetLength(0);
            m_MemoryStream.Seek(0, SeekOrigin.Begin);
            m_MemoryStream.Write(input, 0, length);
            m_MemoryStream.Seek(0, SeekOrigin.Begin);

            TList<TSuper> list = DeserializeObjectList(m_MemoryStream);
            return list;
        }
    }
}
