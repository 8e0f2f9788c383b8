/*
 * Describes a new sound made as a copy of the existing sound version IdSoundVerSource, under its
 * own name and keywords. The second constructor only sets these three ODX fields.
 */
using Common.CommandBase;
using Common.Protocol;
using Common.ODX;
using Common.Generic;

namespace Message.Sound {
	public class TMessageCreateCopySound : TMessage {
		[ODXAttribute()]
		public string Name;
		
		[ODXAttribute()]
		public string KeyWords;
		
		[ODXAttribute()]
		public int IdSoundVerSource;	
		
		public TMessageCreateCopySound () {
		}
	
		public TMessageCreateCopySound ( string name , string keyWords , int idSoundVerSource) {
			Name = name;
			KeyWords = keyWords;
			IdSoundVerSource = idSoundVerSource;
		}
	}
}
