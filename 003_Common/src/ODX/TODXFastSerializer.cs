/*
 * Converts lists of TSuper objects to a compact binary form and back, either as Base64 text or as
 * raw bytes. Serialize, Deserialize, DeserializeBinary and SerializeBinary each reset the shared
 * m_MemoryStream. The recursive SerializeObject/DeserializeObject pair then walks the fields that
 * TODXTypeData lists for the object's type, writing them with a variable-length integer and value
 * encoders that share the m_Buffer scratch array. An object with an ODXName is written only as its
 * name and looked up again in the ODX database on load; other objects are written as a type id,
 * their non-default fields and an end marker. Because the stream and buffer are reused between
 * calls, one instance serves one call at a time, and instances are pooled through m_Cache.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Text;

using Common.Base;
using Common.Generic;
using Common.Helper;
using Common.Geom;

namespace Common.ODX
{
	public class TODXFastSerializer : TSuper
	{
		/// <summary>
		/// Supplies type data by id or by type, and the database used to resolve named objects.
		/// </summary>
		TODX m_ODX;
		/// <summary>
		/// Scratch array for multi-byte reads and string encoding; it starts at 64 bytes, is
		/// replaced by a larger one whenever a string needs more, and is never shrunk.
		/// </summary>
		byte[] m_Buffer;
		/// <summary>
		/// Reused by every Serialize and Deserialize call; each call truncates it first so no bytes
		/// from an earlier call remain.
		/// </summary>
		MemoryStream m_MemoryStream;

		private TODXFastSerializer(TODX odx)
		{
			m_ODX = odx;
			m_Buffer = TSuper.AllocByteArray(64);
			m_MemoryStream = new MemoryStream();
		}

        /// <summary>
        /// Pool of serializers; the factory builds each new one around TODX.GetSingleton().
        /// </summary>
        private static TCacheSimpleThreadSafe<TODXFastSerializer> m_Cache = 
			new TCacheSimpleThreadSafe<TODXFastSerializer>(20, 
				() => new TODXFastSerializer(TODX.GetSingleton()));
		/// <summary>
		/// Returns a pooled instance, or a new one built by the factory around TODX.GetSingleton().
		/// </summary>
		public static TODXFastSerializer CreateOrGetFromCache(TODX odx)
		{
			return m_Cache.GetFromCacheOrCreate();
		}
        /// <summary>
        /// Hands an instance back to the pool once its caller is done with it; the lock on m_Cache
        /// makes returns from several threads take turns.
        /// </summary>
        public static void AddToCache(TODXFastSerializer odxFastSerializer)
        {
            lock (m_Cache)
            {
                m_Cache.AddToCache(odxFastSerializer);
            }
        }

        /// <summary>
        /// Writes the UTF-8 byte count with SerializeInt, then exactly that many bytes, encoding
        /// through m_Buffer, which grows first if needed. Example: "héllo" is 6 UTF-8 bytes, so it
        /// is written as the single byte 6 followed by those 6 bytes.
        /// </summary>
        private void SerializeString(string str, Stream stream)
		{
			int byteCount = Encoding.UTF8.GetByteCount(str);

			SerializeInt(byteCount, stream);

			if (byteCount > m_Buffer.Length)
			{
				m_Buffer = TSuper.AllocByteArray(byteCount);
			}

			Encoding.UTF8.GetBytes(str, 0, str.Length, m_Buffer, 0);

			stream.Write(m_Buffer, 0, byteCount);
		}
		/// <summary>
		/// Reads a count with DeserializeInt and rejects it with InvalidDataException when it is
		/// negative or larger than the bytes left in the stream, so corrupt input cannot ask for a
		/// huge allocation or a long loop. The check uses stream.Length, so the stream must hold
		/// only the data being read.
		/// </summary>
		private int DeserializeLength(Stream stream)
		{
			int length = DeserializeInt(stream);
			if (length < 0 || length > stream.Length - stream.Position)
			{
				throw new InvalidDataException("Invalid length in serialized data");
			}
			return length;
		}
		/// <summary>
		/// Mirror of SerializeString: a checked byte count, then that many bytes decoded as UTF-8
		/// from m_Buffer.
		/// </summary>
		private string DeserializeString(Stream stream)
		{
			int byteCount = DeserializeLength(stream);

			if (byteCount > m_Buffer.Length)
			{
				m_Buffer = TSuper.AllocByteArray(byteCount);
			}

			stream.Read(m_Buffer, 0, byteCount);
			string str = Encoding.UTF8.GetString(
				m_Buffer, 0, byteCount);

			return str;
		}

		/// <summary>
		/// Writes exactly two bytes, low byte first; Convert.ToUInt16 throws OverflowException
		/// outside 0..65535. It is used for class ids, where 0 marks a named reference.
		/// </summary>
		public void SerializeInt16(int integer, Stream stream)
		{
			ushort integer16 = Convert.ToUInt16(integer);

			stream.WriteByte((byte)(integer16 & 0xff));
			stream.WriteByte((byte)(integer16 / 256));
		}
		/// <summary>
		/// Variable-length encoding: 0..253 take one byte; 254..32767 take the marker 254 plus two
		/// bytes, low byte first; everything else, negatives included, takes the marker 255 plus
		/// four bytes, low byte first. Example: 300 is written as 254, 0x2C, 0x01, and -1 as 255,
		/// 0xFF, 0xFF, 0xFF, 0xFF.
		/// </summary>
		public void SerializeInt(int integer, Stream stream)
		{
			if (integer >= 0 && integer <= 253)
			{
				stream.WriteByte(Convert.ToByte(integer));
				return;
			}
			if (integer >= 0 && integer <= Int16.MaxValue)
			{
				stream.WriteByte(254);
				stream.WriteByte((byte)(integer & 0xff));
				stream.WriteByte((byte)(integer / 256));
			}
			else
			{
				stream.WriteByte(255);
				stream.WriteByte((byte)(integer & 0xff));
				stream.WriteByte((byte)((integer >> 8) & 0xff));
				stream.WriteByte((byte)((integer >> 16) & 0xff));
				stream.WriteByte((byte)((integer >> 24) & 0xff));
			}
		}
		/// <summary>
		/// A length prefix via SerializeInt, followed by the raw bytes; an empty array writes only
		/// the length.
		/// </summary>
		private void SerializeByteArray(byte[] array, Stream stream)
		{
			SerializeInt(array.Length, stream);
			stream.Write(array, 0, array.Length);
		}
		/// <summary>
		/// Returns a new array of the checked length; for zero, nothing more is read.
		/// </summary>
		private byte[] DeserializeByteArray(Stream stream)
		{
			int length = DeserializeLength(stream);
			byte[] array = TSuper.AllocByteArray(length);
			if (length > 0)
			{
				stream.Read(array, 0, length);
			}
			return array;
		}

		/// <summary>
		/// Reads the two bytes written by SerializeInt16 and returns them as an unsigned value in
		/// 0..65535.
		/// </summary>
		public int DeserializeInt16(Stream stream)
		{
			stream.Read(m_Buffer, 0, 2);
			Int32 int16 = System.BitConverter.ToUInt16(
			    m_Buffer, 0);
			return int16;
		}
		/// <summary>
		/// Decodes SerializeInt's format from its first byte: 0..253 is the value itself, 254 reads
		/// two more bytes as a signed 16-bit value, and 255 reads four bytes. A missing byte at any
		/// point throws EndOfStreamException. Example: 254, 0x2C, 0x01 gives 300.
		/// </summary>
		public int DeserializeInt(Stream stream)
		{
			int read = stream.ReadByte();
			if (read < 0)
			{
				throw new EndOfStreamException();
			}
		
			if (read >= 0 && read <= 253)
			{
				return read;
			}
			if (read == 254)
			{
				if (stream.Read(m_Buffer, 0, 2) < 2)
				{
					throw new EndOfStreamException();
				}
				return BitConverter.ToInt16(m_Buffer, 0);
			}

			if (stream.Read(m_Buffer, 0, 4) < 4)
			{
				throw new EndOfStreamException();
			}
			return BitConverter.ToInt32(m_Buffer, 0);
		}

		/// <summary>
		/// Same scheme as SerializeInt with one tier fewer: 0..254 take one byte, and anything else
		/// takes the marker 255 plus the eight bytes from BitConverter.
		/// </summary>
		private void SerializeLong(long longInt, Stream stream)
		{
			if (longInt >= 0 && longInt <= 254)
			{
				stream.WriteByte(Convert.ToByte(longInt));
				return;
			}

			stream.WriteByte(255);

			byte[] array = BitConverter.GetBytes(longInt);
			stream.Write(array, 0, 8);
		}
		/// <summary>
		/// Reads one byte; a value up to 254 is the result, otherwise the next eight bytes hold the
		/// long.
		/// </summary>
		private long DeserializeLong(Stream stream)
		{
			long c = stream.ReadByte();
		
			if (c >= 0 && c <= 254)
			{
				return c;
			}

			stream.Read(m_Buffer, 0, 8);
			return BitConverter.ToInt64(m_Buffer, 0);
		}

		/// <summary>
		/// Eight raw bytes from BitConverter with no compaction; the caller skips zero values
		/// instead.
		/// </summary>
		private void SerializeDouble(double d, Stream stream)
		{
			byte[] array = BitConverter.GetBytes(d);
			stream.Write(array, 0, 8);
		}
		private double DeserializeDouble(Stream stream)
		{
			stream.Read(m_Buffer, 0, 8);
			return BitConverter.ToDouble(m_Buffer, 0);
		}

		/// <summary>
		/// Narrows to float and writes four bytes, so vector coordinates keep only float precision.
		/// </summary>
		private void SerializeSingle(double d, Stream stream)
		{
			float f = (float)d;
			byte[] array = BitConverter.GetBytes(f);
			stream.Write(array, 0, 4);
		}
		private double DeserializeSingle(Stream stream)
		{
			stream.Read(m_Buffer, 0, 4);
			float f = BitConverter.ToSingle(m_Buffer, 0);
			return f;
		}

		/// <summary>
		/// Only Ticks is stored, and DeserializeDateTime rebuilds with new DateTime(ticks), so Kind
		/// comes back as Unspecified.
		/// </summary>
		private void SerializeDateTime(DateTime dateTime, Stream stream)
		{
			SerializeLong(dateTime.Ticks, stream);
		}
		private DateTime DeserializeDateTime(Stream stream)
		{
			long lng = DeserializeLong(stream);
			DateTime dateTime = new DateTime(lng);
			return dateTime;
		}

		/// <summary>
		/// Reads one object written by SerializeObject. Class id 0 means a name follows and the
		/// object is fetched from the ODX database. Any other id selects type data and creates a
		/// fresh instance, then reads field records up to the end marker, an id equal to the field
		/// count. An id below that count names a field whose value follows; a larger id packs a
		/// small int field and its value together. A bool field's id alone sets it to true, and
		/// fields with no record keep their values from creation.
		/// </summary>
		private TSuper DeserializeObject(Stream stream)
		{
			int classId = DeserializeInt16(stream);

			if (classId == 0)
			{
				string objectName = DeserializeString(stream);
				TSuper returnObject = m_ODX.ODXDatabase.GetObject(objectName);
				return returnObject;
			}
			else
			{
				TODXTypeData typeData = m_ODX.GetTypeData(classId);

				TSuper newObject = typeData.CreateObject<TSuper>(true);

			    bool fieldDeclarationReadingInProgress = true;
				while (fieldDeclarationReadingInProgress)
				{
					// Field ids are written with SerializeInt, so a negative result can only come
					// from corrupt data.
					int fieldId = DeserializeInt(stream);

					if (fieldId < 0)
					{
						throw new InvalidDataException("Invalid field id in serialized data");
					}

					if (fieldId < typeData.FieldInfoArray.Length)
					{
						// there is a field with this field id !
						FieldInfo fieldInfo = typeData.FieldInfoArray[fieldId];
						Type fieldType = fieldInfo.FieldType;

						if (fieldType == typeof(int))
						{
							// INT
							int fieldValue = DeserializeInt(stream);
							typeData.DicoGetterSetterInt[fieldId].Setter(newObject, fieldValue);
						}
						else
							if (fieldType == typeof(long))
							{
								// LONG
								long fieldValue = DeserializeLong(stream);
								fieldInfo.SetValue(newObject, fieldValue);
							}
							else
								if (fieldType == typeof(double))
								{
									// DOUBLE
									double fieldValue = DeserializeDouble(stream);
									typeData.DicoGetterSetterDouble[fieldId].Setter(newObject, fieldValue);
								}
								else
									if (fieldType == typeof(Boolean))
									{
										// BOOL
										typeData.DicoGetterSetterBool[fieldId].Setter(newObject, true);
									}
									else
										if (fieldType == typeof(string))
										{
											// STRING
											string fieldValue = DeserializeString(stream);
											fieldInfo.SetValue(newObject, fieldValue);
										}
										else
											if (fieldType == typeof(DateTime))
											{
												// DATE_TIME
												DateTime fieldValue = DeserializeDateTime(stream);
												fieldInfo.SetValue(newObject, fieldValue);
											}
											else
												if (fieldType == typeof(TVector2D))
												{
													// POINTF
													TVector2D fieldValue;
													// Two floats in X, Y order, matching the order
													// SerializeObject writes them.
													fieldValue.X = (float)DeserializeSingle(stream);
													fieldValue.Y = (float)DeserializeSingle(stream);
													typeData.DicoGetterSetterVector2D[fieldId].Setter(newObject, fieldValue);
												}
												else
													if (fieldType == typeof(TColor))
													{
														// COLOR
														int a = DeserializeInt(stream);
														int r = DeserializeInt(stream);
														int g = DeserializeInt(stream);
														int b = DeserializeInt(stream);

														// Components arrive in A, R, G, B order, as
														// SerializeObject writes them.
														TColor a_Color = new TColor(a, r, g, b);

														fieldInfo.SetValue(newObject, a_Color);
													}
													else
														if (fieldType.IsArray)
														{
															// LIST OF BYTES !
									
															byte[] bytes = DeserializeByteArray(stream);

															// Any array-typed field goes through this branch and
															// receives a byte[].
															fieldInfo.SetValue(newObject, bytes);
														}
														else
															// TList<> case
															if ((fieldType.Name == "TList`1") && (fieldType.IsGenericType == true))
															{
																// TList<int> is stored as one length-prefixed byte
																// block produced by THelperIntList, not as an object
																// list.
																if (typeData.GetGenericTypeOfList(fieldInfo) == typeof(int))
																{
																	// TList<int> case
																	byte[] intListAsBytes = DeserializeByteArray(stream);

																	TList<int> listOfInt = THelperIntList.GetIntListFromBinary(intListAsBytes);

																	fieldInfo.SetValue(newObject, listOfInt);

																}
																else
																{
																	// Other TList element types are read as a generic
																	// object list and copied into a new list of the
																	// field's exact type, because a TList<TSuper> cannot
																	// be assigned to a field of a different TList type.
																	TList<TSuper> list = DeserializeObjectList(stream);
            
																	Type genericType = typeData.GetGenericTypeOfList(fieldInfo);

																	// Created with list.Count passed in, then filled
																	// through the non-generic IList interface.
																	object anotherList = typeData.CreateGenericList(fieldInfo, list.Count);
      
																	IList genericList = anotherList as IList;

																	for (int k = 0; k < list.Count; k++)
																	{
																		TSuper member = list[k];

																		genericList.Add(member);
																	}

																	fieldInfo.SetValue(newObject, anotherList);
																}
															}
															else
															{
																// Any other field type is read as a nested object,
																// which may itself be a named reference or an
																// embedded object.
																TSuper subObject = DeserializeObject(stream);
																fieldInfo.SetValue(newObject, subObject);
															}
					}
					else
					{
						//  UNSERIALIZING REMAINING ENUM FIELD -------------------

						if (fieldId > typeData.FieldInfoArray.Length)
						{
							// Unpacks an int field written as 16 * (field index + 1) + value.
							// Example: 53 gives value 53 % 16 = 5 and index 53 / 16 - 1 = 2.
							int loadedFieldValue = fieldId % 16;
							int loadedFieldId = fieldId / 16 - 1;

							// A packed id that points outside the field array means the data does
							// not match this type.
							if (loadedFieldId < 0 || loadedFieldId >= typeData.FieldInfoArray.Length)
							{
								throw new InvalidDataException("Invalid field id in serialized data");
							}

							FieldInfo fieldInfo = typeData.FieldInfoArray[loadedFieldId];
							fieldInfo.SetValue(newObject, loadedFieldValue);
						}
						else
						{
							// An id exactly equal to the field count is the end marker written by
							// SerializeObject.
							fieldDeclarationReadingInProgress = false;
						}
					}
				}
			
				return newObject;
			}
		}
		
		/// <summary>
		/// Writes one object. If ODXName returns a name, only class id 0 and that name are written,
		/// so the object's fields are not stored. Otherwise the type id comes first, then one
		/// record for each field whose value differs from its default, and finally the field count
		/// as end marker. Records follow FieldInfoArray order, so writer and reader must see the
		/// same field array for the type.
		/// </summary>
		private void SerializeObject(TSuper objectToSave, Stream stream)
		{
			string objectName = objectToSave.ODXName();

			if (objectName != null)
			{
				SerializeInt16(0, stream);

				SerializeString(objectName, stream);
			}
			else
			{
				// this object is not a toplevel object, it is embedded  

				TODXTypeData typeData = m_ODX.GetTypeData(objectToSave.GetType());

				// The type id takes two bytes and must be non-zero, since the reader treats 0 as a
				// named reference.
				SerializeInt16(typeData.TypeId, stream);

				// for each serializable field
				for (int ii = 0; ii < typeData.FieldInfoArray.Length; ii++)
				{
					// get the field
					FieldInfo fieldInfo = typeData.FieldInfoArray[ii];

					Type fieldType = fieldInfo.FieldType;

					if (fieldType == typeof(int))
					{
                        // INT

                        int fieldValue = typeData.DicoGetterSetterInt[ii].Getter(objectToSave);

                        // Zero is not written at all; the reader leaves the field as created.
                        if (fieldValue != 0)
						{
                            // Packs values 1..15 together with the field index into a single id
                            // when the type has fewer than 15 fields. Example: index 2 with value
                            // 5 gives 16 * 3 + 5 = 53, which is above the field count, so the
                            // reader cannot take it for a plain field id or the end marker.
                            if (fieldValue > 0 &&
                                fieldValue < 16 &&
                                typeData.FieldInfoArray.Length < 15)
                            {
                                // 0 - 15 value are set on fieldId integer:
                                int fieldIdAndValue = 16 * (int)(ii + 1) + fieldValue;
                                SerializeInt(fieldIdAndValue, stream);
                            }
                            else
                            {
                                // Plain record: the field index, then the value.
                                SerializeInt(ii, stream);

                                SerializeInt(fieldValue, stream);
                            }

						}
					}
					else
						if (fieldType == typeof(long))
						{
							// LONG

                            long fieldValue = Convert.ToInt64(fieldInfo.GetValue(objectToSave));

							if (fieldValue != 0)
							{
								SerializeInt(ii, stream);
								SerializeLong(fieldValue, stream);
							}
						}
						else
							if (fieldType == typeof(double))
							{
								// DOUBLE
								double fieldValue = typeData.DicoGetterSetterDouble[ii].Getter(objectToSave);

								if (fieldValue != 0)
								{
									SerializeInt(ii, stream);
									SerializeDouble(fieldValue, stream);
								}
							}
							else
								if (fieldType == typeof(Boolean))
								{
									// BOOL
									bool fieldValue = typeData.DicoGetterSetterBool[ii].Getter(objectToSave);

									// A true bool is written as its field index alone, with no
									// value; false writes nothing.
									if (fieldValue == true)
									{
										SerializeInt(ii, stream);
									}
								}
								else
									if (fieldType == typeof(string))
									{
										// STRING
										object value = fieldInfo.GetValue(objectToSave);
										// Null strings are skipped, while an empty string is still
										// written with length 0.
										if (value != null)
										{
											string fieldValue = Convert.ToString(value);
									
											if (fieldValue != null)
											{
												SerializeInt(ii, stream);
												SerializeString(fieldValue, stream);
											}
										}
									}
									else
										if (fieldType == typeof(DateTime))
										{
											// DATE_TIME
											DateTime fieldValue = Convert.ToDateTime(fieldInfo.GetValue(objectToSave));

											// Only DateTime values that differ from
											// default(DateTime) are written.
											if (fieldValue != new DateTime())
											{
												SerializeInt(ii, stream);
												SerializeDateTime(fieldValue, stream);
											}
										}
										else
											if (fieldType == typeof(TVector2D))
											{
												// POINT F
												TVector2D fieldValue = typeData.DicoGetterSetterVector2D[ii].Getter(objectToSave);

												// A vector that IsZero reports as zero is skipped;
												// otherwise X and Y are written as two floats.
												if (fieldValue.IsZero() == false)
												{
													SerializeInt(ii, stream);
													SerializeSingle(fieldValue.X, stream);
													SerializeSingle(fieldValue.Y, stream);
												}
											}
											else
												if (fieldType == typeof(TColor))
												{
													// COLOR

													TColor fieldValue = (TColor)fieldInfo.GetValue(objectToSave);

													// TColor components are written with SerializeInt,
													// one to five bytes each, in A, R, G, B order.
													if (fieldValue.IsZero() == false)
													{
														SerializeInt(ii, stream);
														SerializeInt(fieldValue.A, stream);
														SerializeInt(fieldValue.R, stream);
														SerializeInt(fieldValue.G, stream);
														SerializeInt(fieldValue.B, stream);
													}
												}
												else
													if (fieldType.IsArray)
													{
														// LIST OF BYTES

														byte[] fieldValue = (byte[])fieldInfo.GetValue(objectToSave);
														
														// A null array is skipped; an empty array is written
														// with length 0 and comes back as an empty array.
														if (fieldValue != null)
														{
															SerializeInt(ii, stream);

															SerializeByteArray(fieldValue, stream);
														}
													}
													else
														if ((fieldType.Name == "TList`1") && (fieldType.IsGenericType == true))
														{
															// A TList field that is null is skipped; a present
															// but empty list is still written with count 0.
															IList fieldValue =
                                                                fieldInfo.GetValue(objectToSave) as IList;

                                                            if (null != fieldValue)
                                                            {
                                                                if (typeData.GetGenericTypeOfList(fieldInfo) == typeof(int))
                                                                {
                                                                    // TList<int> case

                                                                    SerializeInt(ii, stream);

                                                                    // These bytes must match what
                                                                    // THelperIntList.GetIntListFromBinary expects in
                                                                    // DeserializeObject.
                                                                    byte[] intListAsBinary = THelperIntList.GetIntListAsBinary(fieldValue as TList<int>);


                                                                    SerializeByteArray(intListAsBinary, stream);
                                                                }
                                                                else
                                                                {
                                                                    SerializeInt(ii, stream);

                                                                    // Each element goes through SerializeObject, so
                                                                    // named elements become references.
                                                                    this.SerializeObjectList(fieldValue, stream);
                                                                }
                                                            }
														}
														else
														{
															// Any other field is treated as a nested TSuper; a
															// value that is not a TSuper becomes null from the
															// as cast and is skipped.
															TSuper super = fieldInfo.GetValue(objectToSave) as TSuper;
				
															if (super != null)
															{
																SerializeInt(ii, stream);
																SerializeObject(super, stream);
															}
														}
			}
                // End marker: the field count, one above the highest plain field index.
                SerializeInt(typeData.FieldInfoArray.Length, stream);
            }
        }
        /// <summary>
        /// Reads a checked element count, then that many objects; DeserializeLength bounds the
        /// count by the bytes left in the stream.
        /// </summary>
        private TList<TSuper> DeserializeObjectList(Stream stream)
        {
            int length = DeserializeLength(stream);
            TList<TSuper> list = new TList<TSuper>(length);

            for (int ii = 0; ii < length; ii++)
            {
                TSuper next = DeserializeObject(stream);
                list.Add(next);
            }
            return list;
        }
        /// <summary>
        /// Same as the other overload, but appends to the caller's list and keeps any items it
        /// already holds.
        /// </summary>
        private void DeserializeObjectList(Stream stream, TList<TSuper> list)
        {
            int length = DeserializeLength(stream);

            for (int ii = 0; ii < length; ii++)
            {
                TSuper next = DeserializeObject(stream);
                list.Add(next);
            }
        }
        /// <summary>
        /// The count first, then each element in index order.
        /// </summary>
        private void SerializeObjectList(IList list, Stream stream)
        {
            SerializeInt(list.Count, stream);

            for (int ii = 0; ii < list.Count; ii++)
            {
                object objectInList = list[ii];

                TSuper super = objectInList as TSuper;

                SerializeObject(super, stream);
            }
        }
        /// <summary>
        /// Produces Base64 text of the element count followed by each object.
        /// </summary>
        public String Serialize(TList<TSuper> list)
		{
			// Truncates and rewinds so that ToArray returns only this call's bytes.
			m_MemoryStream.SetLength(0);
            m_MemoryStream.Seek(0, SeekOrigin.Begin);

            SerializeObjectList(list, m_MemoryStream);

            byte[] fullarray = m_MemoryStream.ToArray();
			string binaryString = Convert.ToBase64String(fullarray);

			return binaryString;
		}
        /// <summary>
        /// Reverse of Serialize; Base64 decoding throws FormatException on invalid text before the
        /// stream is touched.
        /// </summary>
        public TList<TSuper> Deserialize(String input)
		{
			// Unserializing
			byte[] memarray = Convert.FromBase64String(input);
			// The stream is emptied before the copy because DeserializeLength checks lengths
			// against stream.Length.
			m_MemoryStream.SetLength(0);
            m_MemoryStream.Seek(0, SeekOrigin.Begin);
            m_MemoryStream.Write(memarray, 0, memarray.Length);
            // Writing leaves the position at the end, so the stream must be rewound before
            // reading.
            m_MemoryStream.Seek(0, SeekOrigin.Begin);

			TList<TSuper> pListOut = DeserializeObjectList(m_MemoryStream);

			return pListOut;
		}
        /// <summary>
        /// Used to avoid a copy of the buffer
        /// </summary>
        public TList<TSuper> DeserializeBinary(byte[] input, int length)
        {
            // Only the first length bytes of input are copied, so input can be a larger buffer
            // that is reused.
            m_MemoryStream.SetLength(0);
            m_MemoryStream.Seek(0, SeekOrigin.Begin);
            m_MemoryStream.Write(input, 0, length);
            m_MemoryStream.Seek(0, SeekOrigin.Begin);

            TList<TSuper> pListOut = DeserializeObjectList(m_MemoryStream);

            return pListOut;
        }
        /// <summary>
        /// Overload that appends the decoded objects to list instead of creating a new one.
        /// </summary>
        public void DeserializeBinary(byte[] input, int length, TList<TSuper> list)
        {
            m_MemoryStream.SetLength(0);
            m_MemoryStream.Seek(0, SeekOrigin.Begin);
            m_MemoryStream.Write(input, 0, length);
            m_MemoryStream.Seek(0, SeekOrigin.Begin);

            DeserializeObjectList(m_MemoryStream, list);
        }
        /// <summary>
        /// Used to avoid a copy of the buffer
        /// </summary>
        public byte[] SerializeBinary(TSuper super, byte[] bufferOrNull, out int length)
        {
            m_MemoryStream.SetLength(0);
            m_MemoryStream.Seek(0, SeekOrigin.Begin);

            // The leading count of 1 makes the output a one-element list that DeserializeBinary
            // can read.
            SerializeInt(1, m_MemoryStream);
            SerializeObject(super, m_MemoryStream);

            // When the caller's buffer can hold the result, it is filled from index 0, length is
            // set, and null is returned to show that bufferOrNull holds the data. Otherwise a new
            // array is returned and length equals its size.
            if ((bufferOrNull != null) && (bufferOrNull.Length >= m_MemoryStream.Length))
            {
                length = (int)m_MemoryStream.Length;

                m_MemoryStream.Seek(0, SeekOrigin.Begin);
                m_MemoryStream.Read(bufferOrNull, 0, length);

                return null;
            }
            else
            {
                byte[] fullarray = m_MemoryStream.ToArray();

                length = fullarray.Length;

                return fullarray;
            }
        }
    }
}
