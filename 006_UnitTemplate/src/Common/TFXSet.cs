/*
 * Groups the FX ids a unit plays while resting and while moving with its shooting FX parameters,
 * as editable data fields.
 */
using Common.ODX;

namespace UnitTemplate.Common
{
	public class TFXSet : TSuper
	{
		[ODXConstraintIsFXInfinite(Tip="FX played when unit is not doing anothing.")]
		[ODX]
		public int RestFX;
		
		[ODX]
		[ODXConstraintIsFXInfinite(Tip="FX played when unit is moving.")]
		public int MoveFX;
		
		[ODX]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip="Shoot FX parameters.")]
		public TShootFX ShootFX;
	}
}
