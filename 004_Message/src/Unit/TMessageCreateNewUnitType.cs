/*
 * Carries what a new unit type needs: name, keywords, the template it is based on, the template
 * data and an image version id. The second constructor sets all five fields.
 */
using Common.CommandBase;
using Common.Protocol;
using Common.ODX;
using Common.Generic;

namespace Message.Unit {
	public class TMessageCreateNewUnitType : TMessage {
		[ODXAttribute()]
		public string Name;
		
		[ODXAttribute()]
		public string KeyWords;
		
		[ODXAttribute()]
		public TMsgStructUnitTemplate UnitTemplate;	
			
		[ODXAttribute()]
		public TUnitTemplateData Data;	
		
		[ODXAttribute()]
		public int IdImageVer;

		
		
		public TMessageCreateNewUnitType () {
		}
	
		public TMessageCreateNewUnitType ( string name , string keyWords, TMsgStructUnitTemplate unitTemplate ,TUnitTemplateData data, int idImageVer) {
			Name = name;
			KeyWords = keyWords;
			UnitTemplate = unitTemplate;
			Data = data;
			IdImageVer = idImageVer;
		}
	}
}
