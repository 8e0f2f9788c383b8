/*
 * Declares a callback that is handed the TGUIManager on each GUI update.
 */
using UnityEngine;

namespace InGameGUI
{
	public interface IOnUpdateGUI{
		void OnUpdateGUI(TGUIManager guiManager);
	}
}
