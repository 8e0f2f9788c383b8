/*
 * Process-wide holder of the active keyboard shortcut set; a new manager starts with an empty
 * TKeyboardShortcuts until SetKeyboardShortcuts replaces it.
 */
using Common.Base;
namespace Client.Misc {
	public class TAbstractKeyboardManager : TSuper {
		TKeyboardShortcuts m_KeyboardShortcuts;
		public TKeyboardShortcuts Shortcuts { get { return m_KeyboardShortcuts; } }
		protected static TAbstractKeyboardManager m_This;
		/// <summary>
		/// Nothing in this class assigns m_This, so this returns what a derived class stored, or
		/// null.
		/// </summary>
		public static TAbstractKeyboardManager GetSingleton() { return m_This; }
		protected TAbstractKeyboardManager() {
			m_KeyboardShortcuts = new TKeyboardShortcuts();
		}
		public void SetKeyboardShortcuts(TKeyboardShortcuts keyboardShortcuts) {
			m_KeyboardShortcuts = keyboardShortcuts;
		}
	}
}
