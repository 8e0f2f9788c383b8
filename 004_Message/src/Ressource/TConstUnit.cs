/*
 * Declares an ODX-described data class with nine int fields, CheatCodeA through CheatCodeI. Each
 * field is tagged ODXAttribute and constrained by ODXConstraintIsUnitTypeAttribute with the same
 * tip, and the class adds nothing to TSuper beyond these fields.
 */
using Common.CommandBase;
using Common.Geom;
using Common.Generic;
using Common.ODX;
using Common.Unit;

namespace Message.Ressource {
	public class TConstUnit : TSuper {
		/// <summary>
		/// Attribute order varies between the fields. This makes no difference, because attributes
		/// are looked up by type, not by position.
		/// </summary>
		[ODXConstraintIsUnitTypeAttribute (Tip = "_")]
		[ODXAttribute]
		public int CheatCodeA;

		[ODXConstraintIsUnitTypeAttribute (Tip = "_")]
		[ODXAttribute]
		public int CheatCodeB;
		
		[ODXAttribute()]
		[ODXConstraintIsUnitTypeAttribute (Tip = "_")]
		public int CheatCodeC;
		
		[ODXAttribute()]
		[ODXConstraintIsUnitTypeAttribute (Tip = "_")]
		public int CheatCodeD;

		[ODXAttribute()]
		[ODXConstraintIsUnitTypeAttribute (Tip = "_")]
		public int CheatCodeE;
		
		[ODXConstraintIsUnitTypeAttribute (Tip = "_")]
		[ODXAttribute]
		public int CheatCodeF;
		
		[ODXAttribute()]
		[ODXConstraintIsUnitTypeAttribute (Tip = "_")]
		public int CheatCodeG;

		[ODXConstraintIsUnitTypeAttribute (Tip = "_")]
		[ODXAttribute]
		public int CheatCodeH;

		[ODXConstraintIsUnitTypeAttribute (Tip = "_")]
		[ODXAttribute]
		public int CheatCodeI;
	}
}
