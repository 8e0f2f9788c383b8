/*
 * Renders a list of ODX node objects as a single line of text. Encode wraps the list in square
 * brackets, and EncodeObject recurses through declarations and their properties with no
 * indentation or line breaks. The virtual ShouldRecurse hook lets a subclass drop nested objects
 * and lists, and long strings are replaced by their length. Decoding is not provided.
 */
using System;
using System.Linq;
using System.Text;

using Common.Generic;

namespace Common.ODX
{
    public class TODXEncoderAsStringOneLine : TODXEncoder
    {
        public TODXEncoderAsStringOneLine()
        {
        }


        /// <summary>
        /// Read before writing a nested declaration or object list. When it returns false, the
        /// whole property is left out, including its name.
        /// </summary>
        protected virtual bool ShouldRecurse()
        { return true; }

        public override string Encode(TList<TODXNodeObject> list)
        {
            StringBuilder sb = new StringBuilder();
            // Top-level objects are joined by ", " inside brackets: two objects give "[A, B]" and
            // an empty list gives "[]".
            sb.Append("[");
            bool bFirst = true;
            foreach (TODXNodeObject obj in list)
            {
                if (bFirst == false)
                    sb.Append(", ");
                EncodeObject(obj, sb);
                bFirst = false;
            }
            sb.Append("]");

            return sb.ToString();
        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public override TList<TODXNodeObject> Decode(string str)
        {
            throw new NotSupportedException();
        }

        private void EncodeObject(TODXNode odxNode, StringBuilder sb)
        {
            if (odxNode is TODXNodeObjectDeclarationWithName)
            {
                TODXNodeObjectDeclarationWithName objWithName = odxNode as TODXNodeObjectDeclarationWithName;
                sb.Append(objWithName.Name + " is " + objWithName.TypeName);
                sb.Append("(");

                // Properties follow one another with no separator, each starting with a space, as
                // in "P is T( A = 1 B = "x")".
                foreach (TODXNodePropertyDeclaration prop in objWithName.PropertyList)
                {
                    EncodeObject(prop, sb);
                }

                sb.Append(")");
            }
            else if (odxNode is TODXNodeObjectDeclarationWithoutName)
            {
                TODXNodeObjectDeclarationWithoutName objWithoutName = odxNode as TODXNodeObjectDeclarationWithoutName;

                sb.Append(objWithoutName.TypeName);
                sb.Append("(");

                foreach (TODXNodePropertyDeclaration prop in objWithoutName.PropertyList)
                {
                    EncodeObject(prop, sb);
                }

                sb.Append(")");
            }
            else if (odxNode is TODXNodeObjectReference)
            {
                TODXNodeObjectReference obj = odxNode as TODXNodeObjectReference;
                sb.Append(obj.Name);
            }
            else if (odxNode is TODXNodePropertyDeclaration)
            {
                TODXNodePropertyDeclaration prop = odxNode as TODXNodePropertyDeclaration;

                // Only the first non-null kind of value is written, checked in the order
                // declaration, list, identifier, number, string.
                if (prop.ODXNodeObjectDeclarationValue != null)
                {
                    if (ShouldRecurse())
                    {
                        sb.Append(" " + prop.Name + " = ");
                        EncodeObject(prop.ODXNodeObjectDeclarationValue, sb);
                    }
                }
                else if (prop.ODXNodeObjectListValue != null)
                {
                    if (ShouldRecurse())
                    {
                        sb.Append(" " + prop.Name + " = [");

                        foreach (TODXNodeObject obj in prop.ODXNodeObjectListValue)
                        {
                            EncodeObject(obj, sb);
                            // Elements are separated by a bare comma, which is skipped after the
                            // element equal to the list's last one.
                            if (obj != prop.ODXNodeObjectListValue[prop.ODXNodeObjectListValue.Count - 1])
                            {
                                sb.Append(",");
                            }
                        }

                        sb.Append("]");
                    }
                }
                else if (prop.IdentifierValue != null)
                {
                    string value = prop.IdentifierValue;
                    sb.Append(" " + prop.Name + " = " + value);
                }
                else if (prop.NumberValue != null)
                {
                    sb.Append(" " + prop.Name + " = " + prop.NumberValue);
                }
                else if (prop.StringValue != null)
                {
                    // Strings over 200 characters are replaced by their length, so a 250-character
                    // value prints as "(length=250)". Shorter strings keep their text, with double
                    // quotes doubled.
                    if (prop.StringValue.Length > 200)
                        sb.Append(" " + prop.Name + " = \"(length=" + prop.StringValue.Length + ")\"");
                    else
                    {
                        string value = prop.StringValue.Replace("\"", "\"\"");
                        sb.Append(" " + prop.Name + " = \"" + value + "\"");
                    }
                }
            }
        }
    }



}
