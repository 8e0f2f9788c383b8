/*
 * Reduces a composite format string to its core: the sorted list of its {…} placeholders, with all
 * literal text and escaped braces removed. Two strings with the same placeholders, in any order
 * and with any wording, therefore have equal cores. ExtractCoreFormat does the parsing and
 * sorting. IsFormatOK and HaveSameFormat compare cores and treat any malformed string as a
 * mismatch.
 */
using System.Text;
using Common.Generic;

namespace Common.Helper
{
    public class THelperStringFormat
    {
        /// <summary>
        /// For example, "Hello {1}, you have {0:N2}" keeps "{1}" and "{0:N2}", and sorting gives
        /// "{0:N2}{1}". Text with no placeholders yields "". The method returns false with a null
        /// core for null input, a '{' after content inside a placeholder, an empty "{}", a lone
        /// '}', or an unclosed '{'.
        /// </summary>
        public static bool ExtractCoreFormat(string format, out string formatCore)
        {
            if (format != null)
            {
                StringBuilder newFormatStringBuilder = new StringBuilder();

                // True while inside a placeholder, from its '{' until its '}'.
                bool insertFlagsWaitingForContentVectorOpen = false;
                // Holds the opening '{' until the next character shows it is not the escape "{{".
                // The '{' is written only then, and a '}' arriving while it is still held means
                // "{}".
                string contentOfVector = "";
                for (int i = 0; i < format.Length; i++)
                {
                    char charAtI = format[i];
                    if (charAtI == '{')
                    {
                        if (!insertFlagsWaitingForContentVectorOpen)
                        {
                            insertFlagsWaitingForContentVectorOpen = true;
                            contentOfVector = "{";
                        }
                        else if (i > 0 && format[i - 1] == '{')
                        {
                            // Two chars 
                            insertFlagsWaitingForContentVectorOpen = false;
                            // The pending '{' is dropped, so escaped braces never reach the core.
                            contentOfVector = "";
                        }
                        else
                        {
                            // A second '{' after content inside a placeholder, as in "{0{", is
                            // invalid.
                            formatCore = null;
                            return false;
                        }
                    }
                    else if (charAtI == '}')
                    {
                        if (contentOfVector != "")
                        {
                            // A '}' right after '{' is an empty placeholder, which is invalid.
                            formatCore = null;
                            return false;
                        }
                        else if (insertFlagsWaitingForContentVectorOpen)
                        {
                            // Closes the placeholder; its '{' and content were already appended.
                            newFormatStringBuilder.Append(charAtI);
                            insertFlagsWaitingForContentVectorOpen = false;
                            contentOfVector = "";
                        }
                        else if (i < format.Length - 1 && format[i + 1] == '}')
                        {
                            // Two chars 
                            i++;
                            // The i++ above skipped the second '}' of an escaped "}}" outside any
                            // placeholder.
                            contentOfVector = "";
                        }
                        else
                        {
                            // A single '}' outside a placeholder is invalid.
                            formatCore = null;
                            return false;
                        }
                    }
                    else if (insertFlagsWaitingForContentVectorOpen)
                    {
                        // Content inside a placeholder is kept, preceded by the held '{' the first
                        // time. Characters outside placeholders are never appended.
                        newFormatStringBuilder.Append(contentOfVector);
                        contentOfVector = "";
                        newFormatStringBuilder.Append(charAtI);
                    }
                }

                // Input that ends inside a placeholder, such as "{0", is invalid.
                if (insertFlagsWaitingForContentVectorOpen)
                {
                    formatCore = null;
                    return false;
                }
                newFormatStringBuilder.Append(contentOfVector);
                formatCore = newFormatStringBuilder.ToString();

                // Placeholders sit back to back in the core, so splitting on "}{" separates them.
                // "{1}{0:N2}" gives "{1" and "0:N2}", and the loop below restores the missing
                // braces before sorting.
                string[] vectorNumberList = formatCore.Split(new string[] { "}{" }, System.StringSplitOptions.None);
                if (vectorNumberList.Length == 0 || vectorNumberList.Length == 1)
                {
                    // Nothing to sort
                }
                else
                {
                    TList<string> list = new TList<string>(vectorNumberList.Length);
                    for (int i = 0; i < vectorNumberList.Length; i++)
                    {
                        string tmp;
                        if (i == 0)
                        {
                            tmp = vectorNumberList[i] + "}";
                        }
                        else if (i == vectorNumberList.Length - 1)
                        {
                            tmp = "{" + vectorNumberList[i];
                        }
                        else
                        {
                            tmp = "{" + vectorNumberList[i] + "}";
                        }
                        list.Add(tmp);
                    }
                    // Sorting makes the core independent of placeholder order. Duplicates such as
                    // "{0}{0}" are kept, so repeats still count.
                    list.Sort();
                    newFormatStringBuilder = new StringBuilder();
                    foreach (string str in list)
                    {
                        
                        newFormatStringBuilder.Append(str);
                    }
                    formatCore = newFormatStringBuilder.ToString();
                }


                return true;
            }
            else
            {
                formatCore = null;
                return false;
            }
        }

        /// <summary>
        /// coreFormat is compared as-is, so it must already be a core produced by
        /// ExtractCoreFormat.
        /// </summary>
        public static bool IsFormatOK(string s, string coreFormat)
        {
            string sCoreFormat;
            bool formatOK = ExtractCoreFormat(s, out sCoreFormat);
            return formatOK && sCoreFormat == coreFormat;
        }
        
        public static bool HaveSameFormat(string s1, string s2)
        {
            string core1;
            bool formatOK1 = ExtractCoreFormat(s1, out core1);
            if (!formatOK1)
            {
                return false;
            }

            string core2;
            bool formatOK2 = ExtractCoreFormat(s2, out core2);
            if (!formatOK2)
            {
                return false;
            }

            // "Hi {0}, {1}" and "{1} beats {0}!" both reduce to "{0}{1}" and match.
            return core1 == core2;
        }

        public static void UnitTest()
        {
        }
    }
}
