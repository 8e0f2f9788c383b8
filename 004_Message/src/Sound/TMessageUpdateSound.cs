/*
 * Carries a replacement name, keywords and raw bytes for sound version SoundVerId, with IsMP3
 * marking the byte format.
 */
using Common.CommandBase;
using Common.Protocol;
using Common.ODX;
using Common.Generic;

namespace Message.Sound {
	public class TMessageUpdateSound : TMessage {
		[ODXAttribute()]
		public int SoundVerId;
		
		[ODXAttribute()]
		public string Name;
		
		[ODXAttribute()]
		public string KeyWords;
		
		[ODXAttribute()]
		public byte[] BinaryData;

		[ODXAttribute()]
		public bool IsMP3;	
		
		public TMessageUpdateSound ( ) {
		}
		
		/// <summary>
		/// The first argument is stored in SoundVerId.
		/// </summary>
		public TMessageUpdateSound ( int imageVerId, string name , string keyWords , byte[] binaryData, bool isMP3 ) {
			SoundVerId = imageVerId;
			Name = name;
			KeyWords = keyWords;
			BinaryData = binaryData;
			IsMP3 = isMP3;
		}
	}
}
