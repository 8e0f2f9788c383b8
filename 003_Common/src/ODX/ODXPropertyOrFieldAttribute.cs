/*
 * Validates one field value against two independent checks, mandatory-not-null and a regex on
 * strings, and reports either failure with the same text ConstraintDoc builds.
 */
using System.Text.RegularExpressions;
using Common.World;

namespace Common.ODX
{
    /// <summary>
    /// Field exported in ODX, and its constraint: a mandatory field can't be null unless
    /// IsNullAuthorized; a string must match RegexMatching (or must not, when
    /// RegexMatchingShouldBeInversed).
    /// </summary>
    public class ODXPropertyOrFieldAttribute : ODXConstraintObjectAttribute
    {
        public bool IsMandatory
        {
            get;
            set;
        }

        public bool IsNullAuthorized
        {
            get;
            set;
        }

        public string RegexMatching
        {
            get;
            set;
        }

        public bool RegexMatchingShouldBeInversed
        {
            get;
            set;
        }

        public override bool IsOk(TODX odx, IGetFXById getFXByIdOrNull, IGetResourceById getResourceByIdOrNull, TWorld worldOrNull, object value, out string error)
        {
            // IsNullAuthorized overrides IsMandatory: a mandatory field flagged as null-authorized
            // accepts null.
            if (IsMandatory && !IsNullAuthorized && value == null)
            {
                error = ConstraintDoc;
                return false;
            }
            // Non-string values skip the regex. IsMatch equal to the inverse flag means failure:
            // with the flag false a non-match fails, with it true a match fails.
            if (RegexMatching != null && value is string && Regex.IsMatch((string)value, RegexMatching) == RegexMatchingShouldBeInversed)
            {
                error = ConstraintDoc;
                return false;
            }
            error = null;
            return true;
        }

        public override string ConstraintDoc
        {
            get
            {
                // E.g. mandatory with RegexMatching "^[a-z]+$" gives "Field is mandatory, must
                // match ^[a-z]+$".
                return (IsMandatory && !IsNullAuthorized ? "Field is mandatory" : "Field is optional")
                    + (RegexMatching != null ? (RegexMatchingShouldBeInversed ? ", must not match " : ", must match ") + RegexMatching : "");
            }
        }
    }
}
