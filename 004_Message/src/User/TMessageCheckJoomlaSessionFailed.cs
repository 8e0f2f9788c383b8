/*
 * Has no fields, so its type alone signals a failed session check.
 */
using Common.Protocol;
using Common.ODX;

namespace Message.User {
public class TMessageCheckJoomlaSessionFailed : TMessage {
		public TMessageCheckJoomlaSessionFailed ( ) {
		}	
	}
}
