/*
 * Carries an action id, with the ids named in TBigBrotherActionConst, and one int parameter.
 */
using Common.Protocol;
using Common.ODX;

namespace Message.User {
	public class TMessageBigBrother : TMessage {
		[ODXAttribute()]
		public int IdBigBrotherAction;
		
		[ODXAttribute()]
		public int ParamInt;
		
		public TMessageBigBrother () {
		}
	
	}
}
