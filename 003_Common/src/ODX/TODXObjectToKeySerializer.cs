/*
 * Builds a flat text key for an object from its type id and its field values, in the field order
 * the type data reports. Each part is followed by an underscore. Only int, long and bool fields
 * add text; fields of the other recognised types are read without adding anything. For example,
 * type id 7 with an int field 3 and a bool field set to true gives "7_3_True_".
 */
using System;
using System.Reflection;
using System.Collections;
using System.Text;
using Common.Base;
using Common.Helper;
using Common.Geom;

namespace Common.ODX
{
	public class TODXObjectToKeySerializer : TSuper
	{
		public TODXObjectToKeySerializer()
		{
		}

		// OUT
		public string		SerializeObject(TSuper objectToSave)
		{
			StringBuilder	str					= new StringBuilder();
			// Type data comes from TODX.GetSingleton(), not from an instance passed in.
			TODXTypeData	typeData			= TODX.GetSingleton().GetTypeData(objectToSave.GetType());
			str.Append(typeData.TypeId);
			str.Append("_");
			// Key parts follow FieldInfoArray order, so keys of the same type line up part by
			// part.
			foreach (FieldInfo fieldInfo in typeData.FieldInfoArray)
			{
				// NATIVE TYPE

				// int
				if (fieldInfo.FieldType == typeof(int))
				{
					int value					= Convert.ToInt32(fieldInfo.GetValue(objectToSave));
					str.Append(value);
					str.Append("_");
				}

				// long
				else if (fieldInfo.FieldType == typeof(long))
				{
					long value					= Convert.ToInt64(fieldInfo.GetValue(objectToSave));
					str.Append(value);
					str.Append("_");
				}

				// double
				else if (fieldInfo.FieldType == typeof(double))
				{
					double value				= Convert.ToDouble(fieldInfo.GetValue(objectToSave));
					if (value != 0)
					{
						;
					}
				}

				// bool
				else if (fieldInfo.FieldType == typeof(bool))
				{
					bool value					= Convert.ToBoolean(fieldInfo.GetValue(objectToSave));
					// StringBuilder.Append(bool) writes "True" or "False".
					str.Append(value);
					str.Append("_");
				}

				// string
				else if (fieldInfo.FieldType == typeof(string))
				{
					object	objectValue			= fieldInfo.GetValue(objectToSave);
					if (objectValue != null)
					{
						string value			= Convert.ToString(objectValue);
						if (value != null)
						{
							;
						}
					}
				}

				// DateTime
				else if (fieldInfo.FieldType == typeof(DateTime))
				{
					DateTime value				= Convert.ToDateTime(fieldInfo.GetValue(objectToSave));
					if (value != default(DateTime))
					{
						;
					}
				}

				// TVector2D
				else if (fieldInfo.FieldType == typeof(TVector2D))
				{
					TVector2D value				= (TVector2D)fieldInfo.GetValue(objectToSave);
					if (!value.IsZero())
					{
						;
					}
				}

				// TColor
				else if (fieldInfo.FieldType == typeof(TColor))
				{
					TColor value				= (TColor)fieldInfo.GetValue(objectToSave);
					if (!value.IsZero())
					{
						;
					}
				}

				// byte[]
				else if (fieldInfo.FieldType.IsArray)
				{
					byte[] value				= (byte[])fieldInfo.GetValue(objectToSave);
					if (value != null)
					{
						;
					}
				}

				// TList<...>
				else if (fieldInfo.FieldType.Name == "TList`1" && fieldInfo.FieldType.IsGenericType)
				{
					IEnumerable value			= fieldInfo.GetValue(objectToSave) as IEnumerable;
					if (value != null)
					{
						;
					}
				}
				else
				{
					TSuper	value				= fieldInfo.GetValue(objectToSave) as TSuper;
				}
			}
			return str.ToString();
		}
	}
}
