/*
 * Reuses TMessageReturnText's Text field unchanged; only its distinct type sets it apart.
 */
using Common.Protocol;
using Common.ODX;
using Common.CommandBase;
using Common.Base;

namespace Message.Text {
	public class TMessageRetrieveServerLog : TMessageReturnText { 
		public TMessageRetrieveServerLog():base() {
		}
	}
}
