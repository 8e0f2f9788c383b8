/*
 * Names one unit type version in IdUnitTypeVer. The fields after it hold the reply: ids, version,
 * name, localization key, keywords, owner, template, template data and FX time intervals.
 */
using Common.CommandBase;
using Common.Protocol;
using Common.ODX;
using Message.Common;
using Message.FX;
using Common.Generic;

namespace Message.Unit {
	/// <summary>
	/// Message get UnitType.
	/// </summary>
	public class TMessageGetUnitType : TMessage {
		[ODXAttribute]
		public int IdUnitTypeVer;

		//Response: 
		[ODXAttribute]
		public int IdUnitType;

		[ODXAttribute]
		public int VersionUnitType;
		
		[ODXAttribute]
		public string Name;
		
		[ODXAttribute]
		public int IdI18NKey;
		
		[ODXAttribute]
		public string KeyWords;
		
		[ODXAttribute]
		public int IdUser;
		
		[ODXAttribute]
		public TMsgStructUnitTemplate UnitTemplate;
			
		[ODXAttribute]
		public TUnitTemplateData Data;	

		[ODXAttribute]
		public TList< TMsgStructFXTimeInterval> FXTimeIntervalList;
		
		public TMessageGetUnitType () {}
		
		public override bool DoNotLog { get { return true;;}}//no to much logs

		/// <summary>
		/// Results may be cached for 24 * 3600 = 86400 seconds.
		/// </summary>
		public override bool IsResultCacheable( out double nbSecondsBeforeExpiration ) {
			nbSecondsBeforeExpiration = 24 * 3600;//one day
			return true;
		}
	}
}
