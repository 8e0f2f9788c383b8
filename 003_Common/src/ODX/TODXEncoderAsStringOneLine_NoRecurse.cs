/*
 * One-line encoder that leaves out nested declarations and object lists and keeps scalar
 * properties.
 */
namespace Common.ODX
{ 
    public class TODXEncoderAsStringOneLine_NoRecurse : TODXEncoderAsStringOneLine
    {
        public TODXEncoderAsStringOneLine_NoRecurse() : base()
        {
        }

        protected override bool ShouldRecurse()
        { return false; }
    }
}
