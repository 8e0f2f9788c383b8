/*
 * Lazily created keyboard manager singleton, stored in the inherited m_This, whose constructor
 * resets the shortcuts to their defaults; Init takes a logger and ignores it.
 */
namespace Player
{
    using Client.Misc;
    using Common.Interface;
    using UnityEngine;

    public class TKeyboardManagerUnity : TAbstractKeyboardManager
    {
        protected TKeyboardManagerUnity()
        {
            base.Shortcuts.ResetToDefault();
        }

        public static TKeyboardManagerUnity GetSingleton()
        {
            if (m_This == null)
            {
                m_This = new TKeyboardManagerUnity();
            }
            return (m_This as TKeyboardManagerUnity);
        }

        public void Init(ILog logger)
        {
        }
    }
}
