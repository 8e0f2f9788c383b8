/*
 * Turns a list of ODX node objects into indented multi-line text, with one line per header,
 * bracket or property. Encode starts each top-level node at indent zero, and EncodeObject recurses
 * through declarations, their property lists and nested object values, adding one space of indent
 * per level. Every call writes into the same StringBuilder, so lines appear in the order the nodes
 * are visited. Decoding is not provided.
 */
using System;
using System.Linq;
using System.Text;

using Common.Generic;

namespace Common.ODX
{
    public class TODXEncoderAsStringMultiLine : TODXEncoder
    {
        public TODXEncoderAsStringMultiLine()
        {
        }

        /// <summary>
        /// Top-level nodes are written one after another with no separator, so an empty list gives
        /// an empty string.
        /// </summary>
        public override string Encode(TList<TODXNodeObject> list)
        {
            StringBuilder sb = new StringBuilder();

            foreach (TODXNodeObject obj in list)
            {
                EncodeObject(obj, sb, 0);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Always throws NotSupportedException, so this encoder can only produce text.
        /// </summary>
        public override TList<TODXNodeObject> Decode(string str)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Chooses a branch from the node's runtime type, and a node that matches none of the four
        /// branches writes nothing. Indent is the number of leading spaces: indent 2 puts two
        /// spaces before the line.
        /// </summary>
        private void EncodeObject(TODXNode odxNode, StringBuilder sb, int indent)
        {
            if (odxNode is TODXNodeObjectDeclarationWithName)
            {
                TODXNodeObjectDeclarationWithName objWithName = odxNode as TODXNodeObjectDeclarationWithName;
                for (int i = 0; i < indent; i++)
                    sb.Append(" ");
                // A named declaration opens with a header such as "Pump1 is TPump", followed by
                // its properties between parenthesis lines at the same indent.
                sb.AppendLine(objWithName.Name + " is " + objWithName.TypeName);
                for (int i = 0; i < indent; i++)
                    sb.Append(" ");
                sb.AppendLine("(");

                foreach (TODXNodePropertyDeclaration prop in objWithName.PropertyList)
                {
                    EncodeObject(prop, sb, indent + 1);
                }

                for (int i = 0; i < indent; i++)
                    sb.Append(" ");
                sb.AppendLine(")");
            }
            else if (odxNode is TODXNodeObjectDeclarationWithoutName)
            {
                TODXNodeObjectDeclarationWithoutName objWithoutName = odxNode as TODXNodeObjectDeclarationWithoutName;

                for (int i = 0; i < indent; i++)
                    sb.Append(" ");
                sb.AppendLine(objWithoutName.TypeName);
                for (int i = 0; i < indent; i++)
                    sb.Append(" ");
                sb.AppendLine("(");

                foreach (TODXNodePropertyDeclaration prop in objWithoutName.PropertyList)
                {
                    EncodeObject(prop, sb, indent + 1);
                }

                for (int i = 0; i < indent; i++)
                    sb.Append(" ");
                sb.AppendLine(")");
            }
            else if (odxNode is TODXNodeObjectReference)
            {
                TODXNodeObjectReference obj = odxNode as TODXNodeObjectReference;

                for (int i = 0; i < indent; i++)
                    sb.Append(" ");
                // A reference is written as its bare name, with no type or properties.
                sb.AppendLine(obj.Name);
            }
            else if (odxNode is TODXNodePropertyDeclaration)
            {
                TODXNodePropertyDeclaration prop = odxNode as TODXNodePropertyDeclaration;

                // Only the first non-null value is written, checked in the order declaration,
                // list, identifier, number, string. A property whose values are all null produces
                // no line.
                if (prop.ODXNodeObjectDeclarationValue != null)
                {
                    for (int i = 0; i < indent; i++)
                        sb.Append(" ");
                    // Property lines carry one extra space after the indent, so a property at
                    // indent 1 starts with two spaces. The nested object follows on the next
                    // lines, one level deeper.
                    sb.AppendLine(" " + prop.Name + " = ");
                    EncodeObject(prop.ODXNodeObjectDeclarationValue, sb, indent + 1);
                }
                else if (prop.ODXNodeObjectListValue != null)
                {
                    for (int i = 0; i < indent; i++)
                        sb.Append(" ");
                    sb.AppendLine(" " + prop.Name + " = [");

                    foreach (TODXNodeObject obj in prop.ODXNodeObjectListValue)
                    {
                        EncodeObject(obj, sb, indent + 1);
                        // A comma line follows each element unless it is equal to the list's last
                        // element, so elements are separated and the list does not end with a
                        // comma.
                        if (obj != prop.ODXNodeObjectListValue[prop.ODXNodeObjectListValue.Count - 1])
                        {
                            for (int i = 0; i < indent; i++)
                                sb.Append(" ");
                            sb.AppendLine(",");
                        }
                    }

                    for (int i = 0; i < indent; i++)
                        sb.Append(" ");
                    sb.AppendLine("]");
                }
                else if (prop.IdentifierValue != null)
                {
                    string value = prop.IdentifierValue;
                    for (int i = 0; i < indent; i++)
                        sb.Append(" ");
                    sb.AppendLine(" " + prop.Name + " = " + value);
                }
                else if (prop.NumberValue != null)
                {
                    for (int i = 0; i < indent; i++)
                        sb.Append(" ");
                    sb.AppendLine(" " + prop.Name + " = " + prop.NumberValue);
                }
                else if (prop.StringValue != null)
                {
                    // Embedded double quotes are doubled, so a"b is written as "a""b".
                    string value = prop.StringValue.Replace("\"", "\"\"");
                    for (int i = 0; i < indent; i++)
                        sb.Append(" ");
                    sb.AppendLine(" " + prop.Name + " = \"" + value + "\"");
                }
            }
        }
    }
}
