/*
 * Pairs a sound version id with a new int status for it.
 */
using Common.Protocol;
using Common.ODX;

namespace Message.Sound {
	public class TMessageSetSoundStatus : TMessage {
		[ODXAttribute()]
		public int SoundVerId;
		
		[ODXAttribute()]
		public int Status;
		
		public TMessageSetSoundStatus () {
		}
	}
}
