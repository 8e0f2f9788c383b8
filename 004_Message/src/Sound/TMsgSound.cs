/*
 * Holds one sound's raw bytes and whether they are MP3.
 */
using Common.ODX;
using Common.Base;

namespace Message.Sound {
	public class TMsgSound : TSuper {
				
		[ODXAttribute()]
		public byte[] BinaryData;
	
		[ODXAttribute()]
		public bool IsMP3;
			
		public TMsgSound ( ) {
		}
	}
}
