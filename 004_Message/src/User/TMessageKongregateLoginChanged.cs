/*
 * Carries the new user id and login after a Kongregate login change.
 */
using Common.Protocol;
using Common.ODX;

namespace Message.User {
	public class TMessageKongregateLoginChanged : TMessage {
		[ODXAttribute()]
		public int NewUserId;
		
		[ODXAttribute()]
		public string NewLogin;
		
		
		public TMessageKongregateLoginChanged ( ) {
		}
	}
}
