/*
 * Describes a block of text found by an I18N key, with a flag for Verdana/12 display. Both
 * settings are ODX-exported fields, and the class returns its concrete builder class name as a
 * string.
 */
using Common.Localization;
using Common.ODX;

namespace Common.Interface
{
    /// <summary>
    /// Display a wrapped text at a given place (wrapped = short lines input BUT long output)
    /// </summary>
    [ODXDoc(Name = "Translated text", Tip = "Displays a translated wrapped text.")]
    public class TInterfaceBuilderTranslatedText : TInterfaceBuilder
    {
        [ODX]
        [ODXConstraintIsStringNotNull(Tip = "I18N Key")]
        public string I18N_Key;

        [ODX]
        [ODXConstraintIsBoolean(Tip = "TRUE => text is displayed in Verdana/12")]
        public bool IsVerdana;

        /// <summary>
        /// Has no ODX attribute, so it can only be set through the parameterized constructor. The
        /// parameterless constructor leaves it false.
        /// </summary>
        public readonly bool IsFromCode;

        public TInterfaceBuilderTranslatedText()
        {
        }

        /// <summary>
        /// isFromCode defaults to true here, while the parameterless constructor leaves IsFromCode
        /// false.
        /// </summary>
        public TInterfaceBuilderTranslatedText(string i18n_Key, bool isFromCode = true, bool isVerdana = false)
        {
            I18N_Key = i18n_Key;
            IsFromCode = isFromCode;
            IsVerdana = isVerdana;
        }

        public override string ConcreteInterfaceBuilderClassName
        {
            get
            {
                return "TConcreteInterfaceBuilderTranslatedText";
            }
        }
    }
}
