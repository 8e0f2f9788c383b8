using Common.Geom;
using Common.Unit;
using Common.ODX;

namespace Common.Localization
{
    /// <summary>
    /// Some text that can be displayed with some kind of translation facilities
    /// </summary>
    public class TLocalizedString : TSuper
    {
        /// <summary>
        /// Anything can be used to build a key.
        /// The text displayed only depend on the current laguage and text id.
        /// </summary>
        [ODX]
        public string Key;

        /// <summary>
        /// Construct empty text
        /// </summary>
        public TLocalizedString()
        {
        }

        /// <summary>
        /// Construct text with the given key
        /// </summary>
        public TLocalizedString(string key)
        {
            // Stored as given with no check, null included; the parameterless constructor leaves
            // Key null.
            Key = key;
        }
        
    }
}
