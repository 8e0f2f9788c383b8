/*
 * Keeps a semicolon-separated list of variable names in a unit's "/CommonProperty/VariableString"
 * property, and lets callers test, add and remove names. Every operation acts only when the unit
 * already has that property. The incoming name is trimmed first and then matched exactly; stored
 * pieces are not trimmed.
 */
using System;
using Common.Base;
using Common.Unit;

namespace Common.Helper
{
    public class THelperVariableString : THelperProperty
    {
        /// <summary>
        /// Returns the property type reported by the out-parameter form of GetPropertyStringValue,
        /// or null when the property is absent.
        /// </summary>
        public static TPropertyType GetVariableStringPropertyType(TUnit unit)
        {
            if (DoesPropertyExists(unit, (TString)"/CommonProperty/VariableString"))
            {
                TPropertyType unitType;
                GetPropertyStringValue(unit, (TString)"/CommonProperty/VariableString", out unitType);
                return unitType;
            }
            return null;
        }

        public static bool ContainsVariable(TUnit unit, string variable)
        {
            variable = variable.Trim();
            if (DoesPropertyExists(unit, (TString)"/CommonProperty/VariableString"))
            {
                string actualVariableString = GetPropertyStringValue(unit, (TString)"/CommonProperty/VariableString");
                if (actualVariableString != null)
                {
                    // Comparison is exact and case-sensitive: a stored "a" does not match "A".
                    string[] variableSplit = actualVariableString.Split(new char[] { ';' });
                    foreach (string variableCandidate in variableSplit)
                    {
                        if (variableCandidate == variable)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Appends ";" plus the name when it is not yet present, so values grow with a leading
        /// separator: "" becomes ";a", then ";a;b". A null stored value acts as empty in the
        /// concatenation.
        /// </summary>
        public static void AddVariable(TUnit unit, string variable)
        {
            variable = variable.Trim();
            if (DoesPropertyExists(unit, (TString)"/CommonProperty/VariableString"))
            {
                string actualVariableString = GetPropertyStringValue(unit, (TString)"/CommonProperty/VariableString");
                bool alreadyIn = false;
                if (actualVariableString != null)
                {
                    string[] newVariableSplit = actualVariableString.Split(new char[] { ';' });
                    foreach (string variableCandidate in newVariableSplit)
                    {
                        if (variableCandidate == variable)
                        {
                            alreadyIn = true;
                            break;
                        }
                    }
                }

                if (!alreadyIn)
                {
                    SetPropertyStringValue(unit, (TString)"/CommonProperty/VariableString", actualVariableString + ";" + variable);
                }
            }
        }

        /// <summary>
        /// Rebuilds the value from the pieces that differ from the name and are not empty, each
        /// prefixed with ';'. ";a;b;a" minus "a" gives ";b", and removing the last name leaves "".
        /// A null stored value leaves the property unchanged.
        /// </summary>
        public static void RemoveVariable(TUnit unit, string variable)
        {
            variable = variable.Trim();
            if (DoesPropertyExists(unit, (TString)"/CommonProperty/VariableString"))
            {
                string actualVariableString = GetPropertyStringValue(unit, (TString)"/CommonProperty/VariableString");
                if (actualVariableString != null)
                {
                    string[] variableSplit = actualVariableString.Split(new char[] { ';' });
                    string trimed = "";
                    foreach (string variableCandidate in variableSplit)
                    {
                        if (variableCandidate != variable && variableCandidate != "")
                        {
                            trimed = trimed + ";" + variableCandidate;
                        }
                    }
                    SetPropertyStringValue(unit, (TString)"/CommonProperty/VariableString", trimed);
                }
            }
        }
    }
}
