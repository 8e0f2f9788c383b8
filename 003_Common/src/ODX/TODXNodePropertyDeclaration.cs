/*
 * Turns one parsed property entry of an object declaration into a field value on a live object.
 * Preload and CreateObjects do nothing for this node itself and only pass the walk on to the
 * nested object list and nested declaration. Fill runs once per property. It finds the target
 * field by reflection, through the type data of the object's runtime type. It then converts
 * whichever value slot is set, according to the field's type. Failures are appended to the shared
 * error list instead of being thrown, and apart from the list case a failure leaves the field as
 * it was.
 */
using System;
using System.Reflection;
using System.Globalization;
using Common.Geom;
using Common.Base;
using Common.Helper;
using Common.Generic;

namespace Common.ODX
{
	public class TODXNodePropertyDeclaration : TODXNode 
	{
		/// <summary>
		/// Field name looked up on the target object's runtime type in Fill; the deserializer
		/// assigns it right after construction.
		/// </summary>
		public string	 					Name;
		/// <summary>
		/// The value slots below are alternatives. Fill picks a conversion by testing which of them
		/// are non-null, and a number is kept as raw text until then.
		/// </summary>
		public string	 					NumberValue;
		public string	 					IdentifierValue;
		public string	 					StringValue;
		public TODXNodeObjectDeclaration	ODXNodeObjectDeclarationValue;
		public TList<TODXNodeObject>		ODXNodeObjectListValue;

		public TODXNodePropertyDeclaration()
		{
			NumberValue						= null;
			IdentifierValue					= null;
			StringValue						= null;
			ODXNodeObjectDeclarationValue	= null;
			ODXNodeObjectListValue	= null;
		}

		/// <summary>
		/// Forwards the preload walk to the list items first, then to the single nested
		/// declaration. A property holding only a scalar value contributes nothing.
		/// </summary>
		internal override void Preload(string currentNameSpace, TDictionary<TString, string> typesToLoad, TList<string> namesToLoad)
		{
			if (ODXNodeObjectListValue != null)
			{
				foreach (TODXNodeObject odxNodeObject in ODXNodeObjectListValue)
				{
					odxNodeObject.Preload(currentNameSpace, typesToLoad, namesToLoad);
				}
			}

			if (ODXNodeObjectDeclarationValue != null)
			{
				ODXNodeObjectDeclarationValue.Preload(currentNameSpace, typesToLoad, namesToLoad);
			}
		}

		/// <summary>
		/// Same traversal as Preload, handing the shared createdObjects and namedObjects
		/// dictionaries down to the nested nodes.
		/// </summary>
		internal override void CreateObjects(TODX odx, string currentNameSpace, TDictionary<TODXNode, TSuper> createdObjects, TDictionary<TString, TSuper> namedObjects)
		{
			if (ODXNodeObjectListValue != null)
			{
				foreach (TODXNodeObject odxNodeObject in ODXNodeObjectListValue)
				{
					odxNodeObject.CreateObjects(odx, currentNameSpace, createdObjects, namedObjects);
				}
			}

			if (ODXNodeObjectDeclarationValue != null)
			{
				ODXNodeObjectDeclarationValue.CreateObjects(odx, currentNameSpace, createdObjects, namedObjects);
			}
		}

		/// <summary>
		/// Branch order matters here. Concrete field types are tested first, and any array type is
		/// treated as byte[]. Only the remaining field types reach the number, string, identifier,
		/// declaration and list handling at the end.
		/// </summary>
		internal void	Fill(TSuper objToFill, TODX odx, string currentNameSpace, TDictionary<TODXNode, TSuper> createdObjects, TDictionary<TString, TSuper> namedObjects, TList<string> errorList)
		{
			TODXTypeData typeData		= odx.GetTypeData(objToFill.GetType());
			// Null means the class has no field with this name, so only the unknown-property error
			// is recorded.
			FieldInfo	field			= typeData.GetFieldInfo_IFP(this.Name);
			if (field == null)
			{
				errorList.Add("PROPERTY " + this.Name + " UNKNOWN IN CLASS " + objToFill.GetType().Name);
			}
			else if (field.FieldType == typeof(int))
			{
				// An int field accepts only NumberValue. Any other slot being set is a type error,
				// even when NumberValue is also present.
				if (this.IdentifierValue != null ||
					this.StringValue != null ||
					this.ODXNodeObjectDeclarationValue != null ||
					this.ODXNodeObjectListValue != null)
				{
					errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE AN INTEGER");
				}
				else
				{
					int	value;
					// NumberStyles.Any with the invariant culture accepts forms such as "1,000"
					// (read as 1000), "(5)" (read as -5) or surrounding spaces. A null NumberValue
					// or a value outside the int range fails and is reported.
					if (!Int32.TryParse(this.NumberValue, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
					{
						errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE AN INTEGER");
					}
					else
					{
						field.SetValue(objToFill, (int)value);
					}
				}
			}
			else if (field.FieldType == typeof(long))
			{
				if (this.IdentifierValue != null ||
					this.StringValue != null ||
					this.ODXNodeObjectDeclarationValue != null ||
					this.ODXNodeObjectListValue != null)
				{
					errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A LONG INTEGER");
				}
				else
				{
					long	value;
					// Same rules as the int case with the long range, e.g. "3000000000" is
					// accepted here but would fail for an int field.
					if (!Int64.TryParse(this.NumberValue, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
					{
						errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A LONG INTEGER");
					}
					else
					{
						field.SetValue(objToFill, (long)value);
					}
				}
			}
			else if (field.FieldType == typeof(double))
			{
				if (this.IdentifierValue != null ||
					this.StringValue != null ||
					this.ODXNodeObjectDeclarationValue != null ||
					this.ODXNodeObjectListValue != null)
				{
					errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A DOUBLE");
				}
				else
				{
					double	value;
					// Decimal points and exponents parse with the invariant culture, so "1.5e3"
					// gives 1500. A comma is a group separator, not a decimal point: "1,5" gives
					// 15.
					if (!Double.TryParse(this.NumberValue, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
					{
						errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A DOUBLE");
					}
					else
					{
						field.SetValue(objToFill, (double)value);
					}
				}
			}
			else if (field.FieldType == typeof(bool))
			{
				// A boolean may arrive as an identifier or as a string. If any non-string slot is
				// set, IdentifierValue is parsed, so a NumberValue "1" with no identifier fails;
				// otherwise StringValue is parsed.
				if (this.IdentifierValue != null ||
					this.NumberValue != null ||
					this.ODXNodeObjectDeclarationValue != null ||
					this.ODXNodeObjectListValue != null)
				{
					bool	value;
					// Boolean.TryParse ignores case and surrounding white space, so "true", "True"
					// and " FALSE " all parse, while null fails.
					if (!Boolean.TryParse(this.IdentifierValue, out value))
					{
						errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A BOOLEAN");
					}
					else
					{
						field.SetValue(objToFill, (bool)value);
					}
				}
				else
				{
					bool	value;
					if (!Boolean.TryParse(this.StringValue, out value))
					{
						errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A BOOLEAN");
					}
					else
					{
						field.SetValue(objToFill, (bool)value);
					}
				}
			}
			else if (field.FieldType == typeof(string))
			{
				// Only StringValue is accepted; when it is null the field is set to null.
				if (this.IdentifierValue != null ||
					this.NumberValue != null ||
					this.ODXNodeObjectDeclarationValue != null ||
					this.ODXNodeObjectListValue != null)
				{
					errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE AN STRING");
				}
				else
				{
					field.SetValue(objToFill, this.StringValue);
				}
			}
			else if (field.FieldType == typeof(DateTime))
			{
				// Each wrong slot gets its own message, naming what was found instead.
				if (this.IdentifierValue != null)
				{
					errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A DATETIME but is Identifier " + this.IdentifierValue);
				}
				else if (this.NumberValue != null)
				{
					errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A DATETIME but is NumberValue " + this.NumberValue);
				}
				else if (this.ODXNodeObjectDeclarationValue != null)
				{
					errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A DATETIME but is ODXNodeObjectDeclarationValue");
				}
				else if (this.ODXNodeObjectListValue != null)
				{
					errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A DATETIME but is ODXNodeObjectListValue");
				}
				else
				{
					DateTime	value;
					// Parsing uses the invariant culture. A null or unparsable StringValue is
					// reported along with the text received.
					if (!DateTime.TryParse(this.StringValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
					{
						errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A DATETIME but is unparsable " + this.StringValue);
					}
					else
					{
						field.SetValue(objToFill, (DateTime)value);
					}
				}
			}
			else if (field.FieldType == typeof(TVector2D))
			{
				if (this.IdentifierValue != null ||
					this.NumberValue != null ||
					this.ODXNodeObjectDeclarationValue != null ||
					this.ODXNodeObjectListValue != null)
				{
					errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A TVector2D");
				}
				else if (this.StringValue == null)
				{
					field.SetValue(objToFill, TVector2D.Zero);
				}
				else
				{
					double	x;
					double	y;
					// Expects exactly two colon-separated doubles. "1.5:-2" gives (1.5, -2), while
					// "1:2:3" splits into three parts and is reported.
					string[]	values = this.StringValue.Split(new char[] {':'});
					if (values.Length != 2 ||
						!Double.TryParse(values[0], NumberStyles.Any, CultureInfo.InvariantCulture, out x) ||
						!Double.TryParse(values[1], NumberStyles.Any, CultureInfo.InvariantCulture, out y))
					{
						errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A TVector2D");
					}
					else
					{
						field.SetValue(objToFill, (TVector2D)new TVector2D(x, y));
					}
				}
			}
			else if (field.FieldType == typeof(TColor))
			{
				if (this.IdentifierValue != null ||
					this.NumberValue != null ||
					this.ODXNodeObjectDeclarationValue != null ||
					this.ODXNodeObjectListValue != null)
				{
					errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A TColor");
				}
				else if (this.StringValue == null)
				{
					// A missing string sets all four components to 0.
					field.SetValue(objToFill, (TColor)new TColor(0, 0, 0, 0));
				}
				else
				{
					int	r;
					int	v;
					int	b;
					int	a;
					// Expects exactly four colon-separated integers, passed in order to the TColor
					// constructor, e.g. "255:128:0:255". A missing part or a non-integer is
					// reported.
					string[] values = this.StringValue.Split(new char[] {':'});
					if (values.Length != 4 ||
						!Int32.TryParse(values[0], NumberStyles.Any, CultureInfo.InvariantCulture, out r) ||
						!Int32.TryParse(values[1], NumberStyles.Any, CultureInfo.InvariantCulture, out v) ||
						!Int32.TryParse(values[2], NumberStyles.Any, CultureInfo.InvariantCulture, out b) ||
						!Int32.TryParse(values[3], NumberStyles.Any, CultureInfo.InvariantCulture, out a))
					{
						errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A TColor");
					}
					else
					{
						field.SetValue(objToFill, (TColor)new TColor(r, v, b, a));
					}
				}
			}
			else if (field.FieldType.IsArray)
			{
				if (this.IdentifierValue != null ||
					this.NumberValue != null ||
					this.ODXNodeObjectDeclarationValue != null ||
					this.ODXNodeObjectListValue != null)
				{
					errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A byte[]");
				}
				else if (this.StringValue == null)
				{
					field.SetValue(objToFill, null);
				}
				else
				{
					try
					{
						// "AQID" decodes to the bytes 1, 2, 3. Malformed Base64 throws
						// FormatException, which is caught below and reported.
						byte[] s = Convert.FromBase64String(this.StringValue);
						field.SetValue(objToFill, s);
					}
					catch (FormatException)
					{
						errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE A byte[]");
					}
				}
			}
				
			// Object or ObjectList
			else if (this.NumberValue != null)
			{
				// Every remaining field type expects an object, a reference or a list, so a number
				// is an error.
				errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE AN OBJECT");
			}
			else if (this.StringValue != null)
			{
				Type	type;
				// A string is accepted only for a list field whose element type is int.
				// THelperIntList builds the whole list from that string.
				type	= typeData.GetGenericTypeOfList(field);
				if (type != typeof(int))
				{
					errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " SHOULD BE AN OBJECT");
				}
				else
				{
					TList<int> list = THelperIntList.ConvertToIntList(this.StringValue);
					field.SetValue(objToFill, list);
				}
			}
			else if (this.IdentifierValue != null)
			{
				// Resolves the identifier among the named objects for the current namespace. The
				// object must be of the field's type or derive from it.
				TSuper	item2Add = FindNamedObject_IFP(odx, this.IdentifierValue, currentNameSpace, namedObjects);
				if (item2Add == null)
				{
					errorList.Add("OBJECT WITH NAME " + this.IdentifierValue + " NOT FOUND");
				}
				else if (item2Add.GetType() == field.FieldType || item2Add.GetType().IsSubclassOf(field.FieldType))
				{
					field.SetValue(objToFill, item2Add);
				}
				else
				{
					errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " OF TYPE " + field.FieldType.Name + " CAN'T BE ASSIGNED WITH A " + item2Add.GetType().Name);
				}
			}
			else if (this.ODXNodeObjectDeclarationValue != null)
			{
				TSuper item2Add = this.ODXNodeObjectDeclarationValue.FillObjects(odx, currentNameSpace, createdObjects, namedObjects, errorList);
				// This tests the whole shared error list. Any error already recorded, not only one
				// from this nested object, sends control to the error-object message and leaves
				// the field unset.
				if (errorList.Count == 0)
				{
					if (item2Add.GetType() == field.FieldType || item2Add.GetType().IsSubclassOf(field.FieldType))
					{
						field.SetValue(objToFill, item2Add);
					}
					else
					{
						errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " OF TYPE " + field.FieldType.Name + " CAN'T BE ASSIGNED WITH A " + item2Add.GetType().Name);
					}
				}
				else
				{
					errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + " OF TYPE " + field.FieldType.Name + " CAN'T BE ASSIGNED WITH AN ERROR OBJECT");
				}
			}
			else if (this.ODXNodeObjectListValue != null)
			{
				// Creates a list of the field's generic type with capacity for every item, then
				// adds items through the reflected Add method.
				Type	typeToAdd	= typeData.GetGenericTypeOfList(field);
				object	toList	 = typeData.CreateGenericList(field, this.ODXNodeObjectListValue.Count);
				MethodInfo addMethod = typeData.GetGenericListAddMethod(field);
				int		indice = 0;
				foreach (TODXNodeObject odxNodeObject in this.ODXNodeObjectListValue)
				{
					TSuper item2Add	= odxNodeObject.FillObjects(odx, currentNameSpace, createdObjects, namedObjects, errorList);
					// Same whole-list test as for a single declaration. Once any error is
					// recorded, each later item is skipped and reported with its index, e.g.
					// Owner.Items[2].
					if (errorList.Count == 0)
					{
						if (item2Add.GetType() == typeToAdd || item2Add.GetType().IsSubclassOf(typeToAdd))
						{
							object[] parameters	 = new object[1];
							parameters[0]		 = item2Add;
							addMethod.Invoke(toList, parameters);
						}
						else
						{
							errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + "[" + indice + "] OF TYPE " + typeToAdd.Name + " CAN'T BE ASSIGNED WITH A " + item2Add.GetType().Name);
						}
					}
					else
					{
						errorList.Add("PROPERTY " + objToFill.GetType().Name + "." + this.Name + "[" + indice + "] OF TYPE " + typeToAdd.Name + " CAN'T BE ASSIGNED WITH AN ERROR OBJECT");
					}
					indice++;
				}
				// The list is assigned even when items were skipped, so it can hold fewer entries
				// than the declaration.
				field.SetValue(objToFill, toList);
			}
		}
	}
}
