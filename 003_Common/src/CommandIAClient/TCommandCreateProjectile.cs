/*
 * Spawns a client-only projectile unit from the shooter at the moment the command executes. The
 * shooter's state parameter picks one of two branches: a target unit, or a bare target position.
 * Either branch creates a unit of the ODX type "/UTV/Projectile" at a spawn point computed from
 * the shooter, copies the command's FX, speed and impact settings plus the shooter's roll into
 * named properties, gives it a move order, and starts it. The target-unit branch also creates
 * fog-of-war units at the spawn point.
 */
using Common.Base;
using Common.CommandBase;
using Common.World;
using Common.Geom;
using Common.Generic;
using Common.Unit;
using Common.ODX;
using Common.Helper;
using Common.CommandProtocol;

namespace Common.CommandIAClient
{
	public class TCommandCreateProjectile : TCommandAtomic
	{
		/// <summary>
		/// These FX identifiers are not played here. They are only stored on the projectile as its
		/// MoveFX, HitFX and FailFX properties.
		/// </summary>
		private int m_MoveFX;
		private int m_HitFX;
		private int m_FailFX;
		private double m_MaxHitAndFailFXDuration;
		private double m_Speed;
		private bool m_IsGuidedMissile;
		/// <summary>
		/// Copied unchanged into the projectile's ShooterAgilityOrMinusOne property.
		/// </summary>
		private int m_ShooterAgilityOrMinusOne;
		/// <summary>
		/// Computes the spawn point from the shooter's position. The same point is also used for
		/// the fog-of-war reveal.
		/// </summary>
		private TRelativePosition m_RelativePosition;
		/// <summary>
		/// Stored as an object property on the projectile. This is the same kind of value that
		/// TCommandForkFXOnTarget uses to place its effect.
		/// </summary>
		private TWeaponImpactLocation m_WeaponImpactLocation;

		public TCommandCreateProjectile(int moveFX, int hitFX, int failFX, double maxHitAndFailFXDuration, double speed, bool isGuidedMissile, int shooterAgilityOrMinusOne, TRelativePosition relativePosition, TWeaponImpactLocation weaponImpactLocation)
		{
			m_MoveFX = moveFX;
			m_HitFX = hitFX;
			m_FailFX = failFX;
			m_MaxHitAndFailFXDuration = maxHitAndFailFXDuration;
			m_Speed = speed;
			m_IsGuidedMissile = isGuidedMissile;
			m_ShooterAgilityOrMinusOne = shooterAgilityOrMinusOne;
			m_RelativePosition = relativePosition;
			m_WeaponImpactLocation = weaponImpactLocation;
		}
		
		/// <summary>
		/// Does nothing when the state parameter is null, or when it yields no target unit and is
		/// not a TStateParamPosition.
		/// </summary>
		public override void ExecuteAtomic(IContextGetter contextGetter)
		{
			TUnit shooter = contextGetter.Unit;
			if (shooter.State.StateParam != null) {
				if (shooter.State.StateParam.TargetUnitOrNull() != null) {
					TUnit target = shooter.State.StateParam.TargetUnitOrNull();
					TVector2D orientation2D = (target.Position2D.Remove(shooter.Position2D));
					if (orientation2D.IsZero()) {
						orientation2D = new TVector2D(1, 0);
					}
					else {
						orientation2D = orientation2D.Normalize();
					}
					// Captured at fire time, so an unguided shot flies to where the target was,
					// not to where it moves afterwards.
					TVector2D destination = target.Position2D;
					TUnitType objectUnitType1 = ODX.TODX.GetSingleton().ODXDatabase.GetObject<TUnitType>("/UTV/Projectile");
					// The unit takes the shooter's people, and it exists only on this client.
					TUnit missile = objectUnitType1.CreateUnitOnlyOnClient(shooter.World, shooter.People);
					missile.World.OnUnitUpdated(missile);
					TVector2D newPos2D = m_RelativePosition.Calculate(shooter);
					// Rotation comes from the shooter's orientation and scale from the shooter's
					// scale, so the projectile starts out aligned with the shooter.
					missile.SetPositionOrientation(newPos2D, shooter.Orientation2D);
					missile.Scale = shooter.Scale;
					// Each property is looked up by its ODX path and written through an 'as' cast.
					// The projectile type must therefore define every one of these properties with
					// the matching property class, or the assignment dereferences null.
					TPropertyTypeDouble objectPropertyType2 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeDouble>("/CommonProperty/Speed");
					(missile.FindProperty(objectPropertyType2) as TPropertyDouble).DoubleValue = m_Speed;
					TPropertyTypeUnit objectPropertyType3 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeUnit>("/CommonProperty/Shooter");
					(missile.FindProperty(objectPropertyType3) as TPropertyUnit).UnitValue = shooter;
					TPropertyTypeInt objectPropertyType4 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeInt>("/CommonProperty/MoveFX");
					(missile.FindProperty(objectPropertyType4) as TPropertyInt).IntValue = m_MoveFX;
					TPropertyTypeInt objectPropertyType5 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeInt>("/CommonProperty/HitFX");
					(missile.FindProperty(objectPropertyType5) as TPropertyInt).IntValue = m_HitFX;
					TPropertyTypeInt objectPropertyType6 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeInt>("/CommonProperty/FailFX");
					(missile.FindProperty(objectPropertyType6) as TPropertyInt).IntValue = m_FailFX;
					TPropertyTypeDouble objectPropertyType7 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeDouble>("/CommonProperty/HitFXDuration");
					(missile.FindProperty(objectPropertyType7) as TPropertyDouble).DoubleValue = m_MaxHitAndFailFXDuration;
					// Stores the shooter's current 0 to 99 roll on the projectile.
					TPropertyTypeInt objectPropertyType8 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeInt>("/CommonProperty/Random");
					(missile.FindProperty(objectPropertyType8) as TPropertyInt).IntValue = shooter.State.RandomIntBetweenZeroAnd99;
					TPropertyTypeInt objectPropertyType9 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeInt>("/CommonProperty/ShooterAgilityOrMinusOne");
					(missile.FindProperty(objectPropertyType9) as TPropertyInt).IntValue = m_ShooterAgilityOrMinusOne;
					TPropertyTypeObject objectPropertyType10 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeObject>("/CommonProperty/ImpactLocation");
					(missile.FindProperty(objectPropertyType10) as TPropertyObject).ObjectValue = m_WeaponImpactLocation;
					// A guided shot gets an order to move with the target unit. An unguided shot
					// gets an order to move to the fixed destination captured above.
					if (m_IsGuidedMissile) {
						TOrder order = TAIConst.OrderMoveWithUnit.CreateOrderWithUnit(target, target.Position2D);
						missile.AddOrder(order, 0, null, -1);
					}
					else {
						TOrder order = TAIConst.OrderMoveWithDestination.CreateOrderWithDestination(destination);
						missile.AddOrder(order, 0, null, -1);
						
					}
					// Started only after its properties and order are in place.
					missile.Start();
					// When shooter and target are on the same team, a fog-of-war unit is created
					// at the spawn point for every people whose ShootAt returns true for the
					// shooter's people. Otherwise only the target's people receives one.
					if (shooter.People.IsTeamWith(target.People)) {
						foreach (TPeople pi in shooter.World.PeopleList) {
							if (pi.ShootAt(shooter.People)) {
								THelperFOW.CreateFOWUnitOnClient(shooter.World, pi, newPos2D, 5, 2);
							}
						}
					}
					else {
						THelperFOW.CreateFOWUnitOnClient(shooter.World, target.People, newPos2D, 5, 2);
						return;
					}
				}
				else if (shooter.State.StateParam is TStateParamPosition) {
					TVector2D destination = (shooter.State.StateParam as TStateParamPosition).Position;
					TVector2D orientation2D = destination.Remove(shooter.Position2D);
					if (orientation2D.IsZero()) {
						orientation2D = new TVector2D(1, 0);
					}
					else {
						orientation2D = orientation2D.Normalize();
					}
					TUnitType objectUnitType1 = ODX.TODX.GetSingleton().ODXDatabase.GetObject<TUnitType>("/UTV/Projectile");
					TUnit missile = objectUnitType1.CreateUnitOnlyOnClient(shooter.World, shooter.People);
					missile.World.OnUnitUpdated(missile);
					TVector2D newPos2D = m_RelativePosition.Calculate(shooter);
					missile.SetPositionOrientation(newPos2D, shooter.Orientation2D);
					missile.Scale = shooter.Scale;
					TPropertyTypeDouble objectPropertyType2 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeDouble>("/CommonProperty/Speed");
					(missile.FindProperty(objectPropertyType2) as TPropertyDouble).DoubleValue = m_Speed;
					TPropertyTypeUnit objectPropertyType3 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeUnit>("/CommonProperty/Shooter");
					(missile.FindProperty(objectPropertyType3) as TPropertyUnit).UnitValue = shooter;
					TPropertyTypeInt objectPropertyType4 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeInt>("/CommonProperty/MoveFX");
					(missile.FindProperty(objectPropertyType4) as TPropertyInt).IntValue = m_MoveFX;
					TPropertyTypeInt objectPropertyType5 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeInt>("/CommonProperty/HitFX");
					(missile.FindProperty(objectPropertyType5) as TPropertyInt).IntValue = m_HitFX;
					TPropertyTypeInt objectPropertyType6 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeInt>("/CommonProperty/FailFX");
					(missile.FindProperty(objectPropertyType6) as TPropertyInt).IntValue = m_FailFX;
					TPropertyTypeDouble objectPropertyType7 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeDouble>("/CommonProperty/HitFXDuration");
					(missile.FindProperty(objectPropertyType7) as TPropertyDouble).DoubleValue = m_MaxHitAndFailFXDuration;
					TPropertyTypeInt objectPropertyType8 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeInt>("/CommonProperty/Random");
					(missile.FindProperty(objectPropertyType8) as TPropertyInt).IntValue = shooter.State.RandomIntBetweenZeroAnd99;
					TPropertyTypeInt objectPropertyType9 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeInt>("/CommonProperty/ShooterAgilityOrMinusOne");
					(missile.FindProperty(objectPropertyType9) as TPropertyInt).IntValue = m_ShooterAgilityOrMinusOne;
					TPropertyTypeObject objectPropertyType10 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeObject>("/CommonProperty/ImpactLocation");
					(missile.FindProperty(objectPropertyType10) as TPropertyObject).ObjectValue = m_WeaponImpactLocation;
					TOrder order = TAIConst.OrderMoveWithDestination.CreateOrderWithDestination(destination);
					missile.AddOrder(order, 0, null, -1);
					missile.Start();
				}
			}
		}
	}
}
