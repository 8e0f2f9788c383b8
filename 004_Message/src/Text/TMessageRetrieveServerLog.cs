using Common.Protocol;
using Common.ODX;
using Common.CommandBase;
using Common.Gui;
using Common.Base;
using Common.MessageManagement;

namespace Message.Text {
	/// <summary>
	/// Asks for the server log; the log comes back in the inherited Text field.
	/// </summary>
	public class TMessageRetrieveServerLog : TMessageReturnText { 
		public TMessageRetrieveServerLog():base() {
		}
	}
}
