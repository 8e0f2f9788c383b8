using Alias = Common.Avatar;
using Common.Interface;
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// Base class for informational structure.
    /// </summary>
    public abstract class TMsgStructInfo : TSuper
    {
        /// <summary>
        /// Each subclass builds its own displayed text.
        /// </summary>
        abstract public TInterfaceBuilder GetDoc(Alias.IGetI18NValue getI18NValue);
    }

    /// <summary>
    /// Information or warning or error, text to translate, no date.
    /// </summary>
    [ODXType(HasConstraints = true)]
    public class TMsgStructInfoTextToTranslate : TMsgStructInfo
    {
        /// <summary>
        /// Text to translate or not translated text.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = true)]
        public string TextToTranslate;

        /// <summary>
        /// Parameterless constructor kept for deserialization.
        /// </summary>
        public TMsgStructInfoTextToTranslate()
        {
        }

        /// <summary>
        /// Stores the text as given.
        /// </summary>
        public TMsgStructInfoTextToTranslate(string textToTranslate)
        {
            TextToTranslate = textToTranslate;
        }

        override public TInterfaceBuilder GetDoc(Alias.IGetI18NValue getI18NValue)
        {
            // Translation comes first; the builder's false flag keeps it from being translated
            // again.
            return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, TextToTranslate), false);
        }
    }

    /// <summary>
    /// Information or warning or error, text to translate, with a date, Use case: you will see the &lt;date&gt; key in your text
    /// to translate.
    /// </summary>
    [ODXType(HasConstraints = true)]
    public class TMsgStructInfoTextToTranslateWithDate : TMsgStructInfo
    {
        /// <summary>
        /// Text to translate or not translated text.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = true)]
        public string TextToTranslate;

        /// <summary>
        /// Stored as UTC.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = true)]
        public System.DateTime UtcDate;

        override public TInterfaceBuilder GetDoc(Alias.IGetI18NValue getI18NValue)
        {
            // Converted to local time and the default string format before being passed to the
            // translation.
            return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, TextToTranslate, UtcDate.ToLocalTime().ToString()), false);
        }
    }
}
