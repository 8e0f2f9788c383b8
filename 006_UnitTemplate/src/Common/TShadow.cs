/*
 * Holds a unit's shadow parameters: a vertical translation, a scale and the shadow image id, all
 * editable data fields.
 */
using Common.ODX;

namespace UnitTemplate.Common
{
	public class TShadow : TSuper
	{
		[ODX]
		[ODXConstraintIsDoubleStrictlyPositive(Tip="Shadow Translate Y or zero")]
		public double TranslateY;
		
		[ODX]
		[ODXConstraintIsDoubleStrictlyPositive(Tip="Shadow scale or zero")]
		public double Scale;
		
		[ODXConstraintIsImage(Tip="Image")]
		[ODX]
		public int Image;
	}
}
