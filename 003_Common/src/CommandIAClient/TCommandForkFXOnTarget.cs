/*
 * Plays either a hit effect or a fail effect at the impact point on the unit's current target. The
 * target's unit type decides through IsDamageDone, using the attacker's agility and the state's 0
 * to 99 roll. Nothing plays when the state parameter is null or yields no target.
 */
using System;
using Common.Base;
using Common.CommandBase;
using Common.World;
using Common.Geom;
using Common.Unit;

namespace Common.CommandIAClient
{
	public class TCommandForkFXOnTarget : TCommandAtomic
	{
		private TCommand m_HitFX;
		private TCommand m_FailFX;
		private TWeaponImpactLocation m_WeaponImpactLocation;

		public TCommandForkFXOnTarget(TCommand hitFX, TCommand failFX, TWeaponImpactLocation weaponImpactLocation)
		{
			m_HitFX = hitFX;
			m_FailFX = failFX;
			m_WeaponImpactLocation = weaponImpactLocation;
		}

		public override void ExecuteAtomic(IContextGetter contextGetter)
		{
			TUnit unit = contextGetter.Unit;
			TUnit target = null;
			if (unit.State.StateParam != null) {
				target = unit.State.StateParam.TargetUnitOrNull();
			}
			if (target != null) {
				TVector2D orientation2D = (target.Position2D.Remove(unit.Position2D));
				if (orientation2D.IsZero()) {
					orientation2D = new TVector2D(1, 0);
				}
				else {
					orientation2D = orientation2D.Normalize();
				}
				// The effect is placed where the impact location resolves between the attacker's
				// position and the target, not necessarily at the target's centre.
				TVector2D position2D = m_WeaponImpactLocation.GetImpactLocation(unit.Position2D, target);
				if (target.UnitType.IsDamageDone(unit, unit.UnitType.RetrieveAgilityOrMinusOne(unit), target, unit.State.RandomIntBetweenZeroAnd99, null)) {
					// Played at scale 1 and size (1, 1), with a unit-length orientation pointing
					// from the attacker to the target. A zero offset falls back to (1, 0).
					contextGetter.World.WorldClientData.PlayFX_IFP(m_HitFX, position2D, orientation2D, 1, new TVector2D(1, 1), unit.People, false);
				}
				else {
					contextGetter.World.WorldClientData.PlayFX_IFP(m_FailFX, position2D, orientation2D, 1, new TVector2D(1, 1), unit.People, false);
				}
			}
		}
	}
}
