using Common.Localization;
using Common.ODX;

namespace Common.Interface
{
    /// <summary>
    /// Display a short icon, and then a wrapped text at a given place (wrapped = short lines input BUT long output)
    /// </summary>
    [ODXDoc(Name = "Translated text and Image", Tip = "Displays a translated wrapped text and an Image.")]
    public class TInterfaceBuilderTranslatedTextAndImage : TInterfaceBuilder
    {
        [ODXConstraintIsStringNotNull(Tip = "I18N Key")]
        [ODX]
        public string I18N_Key;

        [ODX]
        [ODXConstraintIsBoolean(Tip = "TRUE => text is displayed in Verdana/12")]
        public bool IsVerdana;

        /// <summary>
        /// Holds an image id as an int, checked by ODXConstraintIsImage; a new instance starts at
        /// 0.
        /// </summary>
        [ODXConstraintIsImage(Tip = "Image")]
        [ODX]
        public int Image;

        /// <summary>
        /// Unlike the text-only builder, there is no IsFromCode and no constructor that takes
        /// values.
        /// </summary>
        public TInterfaceBuilderTranslatedTextAndImage()
        {
        }

        public override string ConcreteInterfaceBuilderClassName
        {
            get
            {
                return "TConcreteInterfaceBuilderTranslatedTextAndImage";
            }
        }
    }
}
