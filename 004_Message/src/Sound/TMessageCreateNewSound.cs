/*
 * Carries a new sound's name, keywords and raw bytes, with IsMP3 telling the bytes' format. The
 * parameterless constructor leaves all four fields at their defaults.
 */
using Common.CommandBase;
using Common.Protocol;
using Common.ODX;
using Common.Generic;

namespace Message.Sound {
	public class TMessageCreateNewSound : TMessage {
		[ODXAttribute()]
		public string Name;
		
		[ODXAttribute()]
		public string KeyWords;
		
		[ODXAttribute()]
		public byte[] BinaryData;	

		[ODXAttribute()]
		public bool IsMP3;	
		
		public TMessageCreateNewSound () {
		}
		
		public TMessageCreateNewSound ( string name , string keyWords , byte[] binaryData, bool isMP3 ) {
			Name = name;
			KeyWords = keyWords;
			BinaryData = binaryData;
			IsMP3 = isMP3
			;
		}
	}
}
