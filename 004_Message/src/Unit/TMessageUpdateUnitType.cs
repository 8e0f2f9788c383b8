/*
 * Carries a new name, keywords, template data and image version for the existing unit type version
 * IdUnitTypeVer. Unlike the create message it has no template field, and the second constructor
 * sets all five fields.
 */
using Common.CommandBase;
using Common.Protocol;
using Common.ODX;
using Common.Generic;

namespace Message.Unit {
	public class TMessageUpdateUnitType : TMessage {
		[ODXAttribute()]
		public int IdUnitTypeVer;
		
		[ODXAttribute()]
		public string Name;
		
		[ODXAttribute()]
		public string KeyWords;
		
		[ODXAttribute()]
		public TUnitTemplateData Data;	
			
		[ODXAttribute()]
		public int IdImageVer;
		
		public TMessageUpdateUnitType ( ) {
		}
	
		public TMessageUpdateUnitType ( int idUnitTypeVer, string name , string keyWords ,TUnitTemplateData data, int idImageVer) {
			IdUnitTypeVer = idUnitTypeVer;
			Name = name;
			KeyWords = keyWords;
			Data = data;
			IdImageVer = idImageVer;
		}
	}
}
