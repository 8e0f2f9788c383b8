/*
 * Encodes a list of parsed object nodes into one string and decodes it back, in a verbose or a
 * compact form chosen at construction. TODXSerializer walks the node tree recursively: a list is
 * its count followed by each object. An object is a kind tag (0 reference, 1 unnamed declaration,
 * 2 named declaration), its type and name, then a property count and each property. A property is
 * written as its name or field id, a value tag from 0 to 4, and the value. TODXSerializerWriter
 * and TODXSerializerReader hold the matching integer and string encodings, so both ends must use
 * the same verbose flag and read items in exactly the order they were written.
 */
using System;
using System.IO;
using System.Text;
using Common.Generic;

namespace Common.ODX
{
	public class TODXSerializerWriter : TSuper
	{
		/// <summary>
		/// Accumulates the whole output; ToString returns it.
		/// </summary>
		StringBuilder	m_StringBuilder;
		bool			m_IsVerbose;

		public TODXSerializerWriter(bool isVerbose)
		{
			m_StringBuilder	= new StringBuilder();
			m_IsVerbose		= isVerbose;
		}
		/// <summary>
		/// Verbose form writes the decimal plus a separator, e.g. 12 as "12;". Compact form writes
		/// 0 to 35 as one character with no separator: digits for 0-9, and 'a' to 'z' for 10-35, so
		/// 12 gives 'c'. Any other value, including negatives, becomes 'Z', the decimal and a
		/// separator, e.g. 40 as "Z40;".
		/// </summary>
		public void WriteInt(int x)
		{
			if (m_IsVerbose)
			{
				m_StringBuilder.Append(x);
				AppendSeparator();
			}
			else if (x >= 0 && x < 36)
			{
				if (x < 10)
				{
					m_StringBuilder.Append(x);
				}
				else
				{
					char	c	= (char)(((int)'a') + (x-10));
					m_StringBuilder.Append(c);
				}
			}
			else
			{
				m_StringBuilder.Append("Z");
				m_StringBuilder.Append(x);
				AppendSeparator();
			}
		}
		/// <summary>
		/// Writes the length, then the raw characters with no terminator, so the text may itself
		/// contain the separator. "abc" becomes "3abc" in compact form or "3;abc" in verbose form.
		/// </summary>
		public void WriteString(string s)
		{
			WriteInt(s.Length);
			m_StringBuilder.Append(s);
		}
		/// <summary>
		/// Literal text with no length prefix; the reader must step over exactly as many
		/// characters.
		/// </summary>
		public void WriteConst(string s)
		{
			m_StringBuilder.Append(s);
		}
		private void AppendSeparator()
		{
			m_StringBuilder.Append(TODXSerializerReader.Separator);
		}

		public override string ToString()
		{
			return m_StringBuilder.ToString();
		}
	}

	public class TODXSerializerReader : TSuper
	{
		/// <summary>
		/// Shared with the writer so both sides use the same token terminator.
		/// </summary>
		public static readonly char	Separator	= ';';
		StringReader	m_StringReader		= null;
		bool			m_IsVerbose			= false;
		bool			m_IsInUse			= false;
		/// <summary>
		/// Reused scratch space for tokens and strings. It starts at 8 chars and grows on demand.
		/// </summary>
		char[]			m_Buffer			= null;
		int				m_LastIndiceInBuffer	= 0;
		int				m_InputLength		= 0;
		public TODXSerializerReader(bool isVerbose, string input)
		{
			m_StringReader	= new StringReader(input);
			// Kept as an upper bound for string lengths read from the input.
			m_InputLength	= input.Length;
			m_IsVerbose		= isVerbose;
			m_IsInUse		= false;
			m_Buffer		= new char[8];
			m_LastIndiceInBuffer	= 0;
		}
		/// <summary>
		/// Mirrors WriteInt. In compact form one character decides: 'Z' introduces a
		/// separator-terminated decimal, a digit gives 0-9, and any other character is taken as a
		/// lowercase letter offset by 10.
		/// </summary>
		public int ReadInt()
		{
			if (m_IsVerbose)
			{
				string		token	= ReadToken();
				// Convert.ToInt32 returns 0 for a null token, which is what ReadToken gives when
				// the input ends before a separator.
				int	x		= Convert.ToInt32(token);
				return x;
			}
			else
			{
				char[]		charCode		= new char[1];
				m_StringReader.Read(charCode, 0, 1);
				if (charCode[0] == 'Z')
				{
					string		token	= ReadToken();
					int	x		= Convert.ToInt32(token);
					return x;
				}

				{
					int ret = (charCode[0]-'0');
					if (ret >= 0 && ret < 10)
					{
						return ret;
					}
					else
					{
						ret = (charCode[0]-'a');
						return ret + 10;
					}

				}
			}
		}
		public string ReadString()
		{
			// Rejects a declared length larger than the whole input before allocating. A zero or
			// negative length gives an empty string.
			int length		= ReadInt();
			if (length > m_InputLength)
			{
				throw new FormatException("String length " + length + " exceeds input length " + m_InputLength);
			}
			if (length > 0)
			{
				if (m_Buffer.Length < length)
				{
					m_Buffer		= new char[length];
				}
				int size	= m_StringReader.Read(m_Buffer, 0, length);
				string str		= new string(m_Buffer, 0, length);
				return str;
			}
			else
			{
				return "";
			}
		}
		/// <summary>
		/// Consumes s.Length characters to step over a literal written by WriteConst; the
		/// characters are not compared with s.
		/// </summary>
		public void ReadConst(string s)
		{
			char[]	buffer	= new char[s.Length];			
			m_StringReader.Read(buffer, 0, s.Length);
			string str		= new string(buffer);
		}
		private void ReadSeparator()
		{
			ReadToken();
		}
		/// <summary>
		/// Reads one character at a time into m_Buffer until it meets the separator, which is
		/// consumed but not returned; "42;" yields "42". Returns null if the input ends first.
		/// </summary>
		private string ReadToken()
		{
			m_IsInUse	= true;
			m_LastIndiceInBuffer	= 0;
			bool isReadSuccess	= m_StringReader.Read(m_Buffer, 0, 1) > 0;
			while(isReadSuccess && m_Buffer[m_LastIndiceInBuffer] != TODXSerializerReader.Separator)
			{
				m_LastIndiceInBuffer++;
				if (m_LastIndiceInBuffer == m_Buffer.Length)
				{
					char[] newBuffer	= new char[m_Buffer.Length*2];
					// BlockCopy counts bytes and a char is two bytes, so Length*2 copies the whole
					// old buffer into the first half of the new one.
					Buffer.BlockCopy(m_Buffer, 0, newBuffer, 0, m_Buffer.Length*2);
					m_Buffer			= newBuffer;
				}
				isReadSuccess	= m_StringReader.Read(m_Buffer, m_LastIndiceInBuffer, 1) > 0;
			}
			string str;
			if (isReadSuccess)
			{
				str			= new string(m_Buffer, 0, m_LastIndiceInBuffer);
			}
			else
			{
				str			= null;
			}
			m_IsInUse			= false;
			return str;
		}
	}

	public class TODXSerializer : TODXEncoder
	{
		TODX			m_ODX;
		bool			m_IsVerbose;

		public TODXSerializer(TODX odx, bool isVerbose) : base()
		{
			m_ODX			= odx;
			m_IsVerbose		= isVerbose;
		}

		public override string Encode(TList<TODXNodeObject> list)
		{
			TODXSerializerWriter odxSerializerWriter = new TODXSerializerWriter(m_IsVerbose);
			SerializeObjectList(list, odxSerializerWriter);
			return odxSerializerWriter.ToString();
		}

		public override TList<TODXNodeObject> Decode(string str)
		{
			return DeserializeObjectList(new TODXSerializerReader(m_IsVerbose, str));
		}

		/// <summary>
		/// Reads the count written by SerializeObjectList, then that many objects.
		/// </summary>
		private TList<TODXNodeObject> DeserializeObjectList(TODXSerializerReader odxSerializerReader)
		{
			int		count	= odxSerializerReader.ReadInt();
			TList<TODXNodeObject> list	= new TList<TODXNodeObject>();
			for (int i=0; i<count; i++)
			{
				TODXNodeObject odxNodeObject	= DeserializeObject(odxSerializerReader);
				list.Add(odxNodeObject);
			}
			return list;
		}

		private void SerializeObjectList(TList<TODXNodeObject> list, TODXSerializerWriter odxSerializerWriter)
		{
			odxSerializerWriter.WriteInt(list.Count);
			foreach (TODXNodeObject item in list)
			{
				SerializeObject(item, odxSerializerWriter);
			}
		}

		/// <summary>
		/// Reads in the order SerializeProperty writes. The name comes first: a string when
		/// verbose, or a field id resolved through the type data when compact. Then come the value
		/// tag and the value. Any tag other than 0 to 3 is read as an object list.
		/// </summary>
		private TODXNodePropertyDeclaration DeserializeProperty(TODXTypeData odxTypeData, TODXSerializerReader odxSerializerReader)
		{
			TODXNodePropertyDeclaration	property		= null;
			//Name
			string						name			;
			if (m_IsVerbose)
			{
				name		= odxSerializerReader.ReadString();
			}
			else
			{
				int						fieldId			= odxSerializerReader.ReadInt();
				name			= odxTypeData.GetFieldName(fieldId);
			}
			int		type			= odxSerializerReader.ReadInt();
			property = new TODXNodePropertyDeclaration();
			property.Name = name;
			//NumberValue
			if (type == 0)
			{
				property.NumberValue			= odxSerializerReader.ReadString();
			}
			//StringValue
			else if (type == 1)
			{
				property.StringValue			= odxSerializerReader.ReadString();
			}
			//IdentifierValue
			else if (type == 2)
			{
				property.IdentifierValue		= odxSerializerReader.ReadString();
			}
			//OdxNodeObjectDeclaration
			else if (type == 3)
			{
				// If the nested node read is not a declaration, the as cast leaves this slot null.
				property.ODXNodeObjectDeclarationValue	= DeserializeObject(odxSerializerReader) as TODXNodeObjectDeclaration;
			}
			//OdxNodeObjectList
			else
			{
				property.ODXNodeObjectListValue	= DeserializeObjectList(odxSerializerReader);
			}

			return property;
		}

		/// <summary>
		/// The tag follows a fixed priority: number, string, identifier, declaration, otherwise
		/// list. Only the first non-null slot is written.
		/// </summary>
		private void SerializeProperty(TODXTypeData odxTypeData, TODXNodePropertyDeclaration property, TODXSerializerWriter odxSerializerWriter)
		{
			if (m_IsVerbose)
			{
				odxSerializerWriter.WriteString(property.Name);
			}
			else
			{
				odxSerializerWriter.WriteInt(odxTypeData.GetFieldId(property.Name));
			}

			// NumberValue
			if (property.NumberValue != null)
			{
				odxSerializerWriter.WriteInt(0);
				odxSerializerWriter.WriteString(property.NumberValue);
			}
			//StringValue
			else if (property.StringValue != null)
			{
				odxSerializerWriter.WriteInt(1);
				odxSerializerWriter.WriteString(property.StringValue);
			}
			//IdentifierValue
			else if (property.IdentifierValue != null)
			{
				odxSerializerWriter.WriteInt(2);
				odxSerializerWriter.WriteString(property.IdentifierValue);
			}
			//OdxNodeObjectDeclaration
			else if (property.ODXNodeObjectDeclarationValue != null)
			{
				odxSerializerWriter.WriteInt(3);
				SerializeObject(property.ODXNodeObjectDeclarationValue, odxSerializerWriter);
			}
			//OdxNodeObjectList
			else
			{
				odxSerializerWriter.WriteInt(4);
				SerializeObjectList(property.ODXNodeObjectListValue, odxSerializerWriter);
			}
		}

		/// <summary>
		/// Inverse of SerializeObject; the verbose parentheses are skipped by length only.
		/// </summary>
		private TODXNodeObject DeserializeObject(TODXSerializerReader odxSerializerReader)
		{
			if (m_IsVerbose)
			{
				odxSerializerReader.ReadConst("(");
			}
			int			nodeObjectType	= odxSerializerReader.ReadInt();
			TODXNodeObject	odxNodeNode; 
			if (nodeObjectType == 0)
			{
				string	name			= odxSerializerReader.ReadString();
				odxNodeNode				= new TODXNodeObjectReference(name);
			}
			else
			{
				int		typeId;
				string	typeName;
				if (m_IsVerbose)
				{
					typeName	= odxSerializerReader.ReadString();
					// The verbose type name is turned into its id, so both forms then take type
					// data by id.
					typeId		= m_ODX.GetTypeData(typeName).TypeId;
				}
				else
				{
					typeId		= odxSerializerReader.ReadInt();
					typeName	= null;
				}
				TODXTypeData odxTypeData;
				if (nodeObjectType == 1)
				{
					odxNodeNode	= new TODXNodeObjectDeclarationWithoutName();
					odxTypeData	= m_ODX.GetTypeData(typeId);
					((odxNodeNode as TODXNodeObjectDeclarationWithoutName).TypeName) = odxTypeData.Type.Name;
				}
				else
				{
					// TypeName comes from the resolved type's Type.Name. The name read back is
					// exactly what was written, which is the declared name without its first
					// character.
					odxNodeNode	= new TODXNodeObjectDeclarationWithName();
					odxTypeData	= m_ODX.GetTypeData(typeId);
					(odxNodeNode as TODXNodeObjectDeclarationWithName).TypeName	= odxTypeData.Type.Name;
					(odxNodeNode as TODXNodeObjectDeclarationWithName).Name		= odxSerializerReader.ReadString();
				}

				// PROPERTIES PARSING
				int		propertySize	= odxSerializerReader.ReadInt();
				// With a count of 0, PropertyList is not assigned here; this matches the writer
				// emitting 0 for a null list.
				if (propertySize > 0)
				{
					(odxNodeNode as TODXNodeObjectDeclaration).PropertyList = new TList<TODXNodePropertyDeclaration>();
					for (int indice=0; indice<propertySize; indice++)
					{
						TODXNodePropertyDeclaration property = DeserializeProperty(odxTypeData, odxSerializerReader);
						(odxNodeNode as TODXNodeObjectDeclaration).PropertyList.Add(property);
					}
				}
			}

			if (m_IsVerbose)
			{
				odxSerializerReader.ReadConst(")");
			}
			return odxNodeNode;
		}

		/// <summary>
		/// Writes an optional '(' in verbose form, then the kind tag. A reference is followed by
		/// its name. A declaration is followed by its type (name when verbose, type id when
		/// compact), the name for a named declaration, the property count and each property. An
		/// optional ')' closes it.
		/// </summary>
		private void SerializeObject(TODXNodeObject				odxNodeObject, TODXSerializerWriter odxSerializerWriter)
		{
			if (m_IsVerbose)
			{
				odxSerializerWriter.WriteConst("(");
			}
			if (odxNodeObject is TODXNodeObjectReference)
			{
				odxSerializerWriter.WriteInt(0);
				odxSerializerWriter.WriteString((odxNodeObject as TODXNodeObjectReference).Name);
			}
			else
			{
				TODXTypeData odxTypeData;
				if (odxNodeObject is TODXNodeObjectDeclarationWithoutName)
				{
					odxSerializerWriter.WriteInt(1); 
					odxTypeData		= m_ODX.GetTypeData((odxNodeObject as TODXNodeObjectDeclarationWithoutName).TypeName);
					if (m_IsVerbose)
					{
						odxSerializerWriter.WriteString((odxNodeObject as TODXNodeObjectDeclarationWithoutName).TypeName);
					}
					else
					{
						odxSerializerWriter.WriteInt(odxTypeData.TypeId);
					}
				}
				else
				{
					odxSerializerWriter.WriteInt(2);
					odxTypeData		= m_ODX.GetTypeData((odxNodeObject as TODXNodeObjectDeclarationWithName).TypeName);
					if (m_IsVerbose)
					{
						odxSerializerWriter.WriteString((odxNodeObject as TODXNodeObjectDeclarationWithName).TypeName);
					}
					else
					{
						odxSerializerWriter.WriteInt(odxTypeData.TypeId);
					}
					string	name		= (odxNodeObject as TODXNodeObjectDeclarationWithName).Name;
					// Only the characters after the first are written, so "abc" is stored as "bc".
					// An empty name makes Substring(1) throw ArgumentOutOfRangeException.
					odxSerializerWriter.WriteString(name.Substring(1));
				}

				// A null property list is written as a count of 0.
				if ((odxNodeObject as TODXNodeObjectDeclaration).PropertyList != null)
				{
					odxSerializerWriter.WriteInt((odxNodeObject as TODXNodeObjectDeclaration).PropertyList.Count);
					foreach (TODXNodePropertyDeclaration property in (odxNodeObject as TODXNodeObjectDeclaration).PropertyList)
					{
						SerializeProperty(odxTypeData, property, odxSerializerWriter);
					}
				}
				else
				{
					odxSerializerWriter.WriteInt(0);
				}
			}
			if (m_IsVerbose)
			{
				odxSerializerWriter.WriteConst(")");
			}
		}
	}
}
