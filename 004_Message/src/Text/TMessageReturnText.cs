/*
 * A message whose only ODX field is a text payload, Text.
 */
using Common.Protocol;
using Common.ODX;

namespace Message.Text {
	public class TMessageReturnText : TMessage {
		[ODXAttribute()]
		public string Text;
		
		public TMessageReturnText ( ) {
		}
	}
}
