/*
 * Builds the shared order types and registers each one in the ODX object database. Init must run
 * before any static order field is read, since the fields stay null until then. Each type gets a
 * new localized name whose key matches its database path without the leading slash. Order types
 * that target a unit are flagged with KillOrderIfTargetUnitKilled; the destination-based types
 * leave that flag unset.
 */
using Common.Localization;
using Common.Unit;
using Common.ODX;

namespace Common
{
  /// <summary>
  /// Holds global AI constants and the order-type objects as public static fields, so any code can
  /// reach them without an instance.
  /// </summary>
  public class TAIConst : TSuper
  {
    /// <summary>
    /// Not readonly, so any code can change it and every later reader sees the new value.
    /// </summary>
    public static double MULTIPLAYER_TIMEOUT = 180f;

    /// <summary>
    /// Each field's type sets the target kind its order takes: a destination, a unit, a unit plus
    /// an int, or TOrderTypeWithAll for OrderSkill.
    /// </summary>
    public static TOrderTypeWithDestination OrderMoveWithDestination;
    public static TOrderTypeWithDestination OrderMoveAndAttackWithDestination;
    public static TOrderTypeWithUnit OrderMoveWithUnit;

    public static TOrderTypeWithUnit OrderAttackUnit;
    public static TOrderTypeWithUnit OrderAttackUnitOnce;
    public static TOrderTypeWithUnit OrderHealUnit;
    public static TOrderTypeWithUnit OrderFollowUnit;

    public static TOrderTypeWithDestination OrderHoldPosition;
    public static TOrderTypeWithDestination OrderGuardPosition;
    public static TOrderTypeWithDestination OrderAttackPosition;
    
    public static TOrderTypeWithUnitAndInt OrderUseArtifactOnUnit;

    public static TOrderTypeWithAll OrderSkill;
    public static TOrderTypeWithUnit OrderUseUnit;


    /// <summary>
    /// Each call builds fresh objects and overwrites the static fields, so an order type read
    /// before a second call is no longer the one the field points to.
    /// </summary>
    public static void Init(ODX.TODX odx)
    {
      // Destination also useable for AreaSkills
      OrderMoveWithDestination = new TOrderTypeWithDestination(true);
      // Name is created per order before its Key is set. The key is the database path without its
      // leading slash, for example MoveToDest and /MoveToDest.
      OrderMoveWithDestination.Name = new TLocalizedString();
      OrderMoveWithDestination.Name.Key = "MoveToDest";
      odx.ODXDatabase.AddObject("/MoveToDest", OrderMoveWithDestination);

      // Destination also useable for AreaSkills
      OrderMoveAndAttackWithDestination = new TOrderTypeWithDestination(false);
      OrderMoveAndAttackWithDestination.Name = new TLocalizedString();
      OrderMoveAndAttackWithDestination.Name.Key = "MoveAndAttackToDest";
      odx.ODXDatabase.AddObject("/MoveAndAttackToDest", OrderMoveAndAttackWithDestination);

      OrderMoveWithUnit = new TOrderTypeWithUnit(true);
      OrderMoveWithUnit.Name = new TLocalizedString();
      OrderMoveWithUnit.Name.Key = "MoveToUnit";
      // Unit-targeted orders set KillOrderIfTargetUnitKilled to true. The five destination orders
      // do not set it and keep whatever their constructor leaves.
      OrderMoveWithUnit.KillOrderIfTargetUnitKilled = true;
      odx.ODXDatabase.AddObject("/MoveToUnit", OrderMoveWithUnit);

      OrderAttackUnit = new TOrderTypeWithUnit(true);
      OrderAttackUnit.Name = new TLocalizedString();
      OrderAttackUnit.Name.Key = "AttackUnit";
      OrderAttackUnit.KillOrderIfTargetUnitKilled = true;
      odx.ODXDatabase.AddObject("/AttackUnit", OrderAttackUnit);

      OrderAttackUnitOnce = new TOrderTypeWithUnit(true);
      OrderAttackUnitOnce.Name = new TLocalizedString();
      OrderAttackUnitOnce.Name.Key = "AttackUnitOnce";
      OrderAttackUnitOnce.KillOrderIfTargetUnitKilled = true;
      odx.ODXDatabase.AddObject("/AttackUnitOnce", OrderAttackUnitOnce);

      OrderHealUnit = new TOrderTypeWithUnit(true);
      OrderHealUnit.Name = new TLocalizedString();
      OrderHealUnit.Name.Key = "HealUnit";
      OrderHealUnit.KillOrderIfTargetUnitKilled = true;
      odx.ODXDatabase.AddObject("/HealUnit", OrderHealUnit);

      OrderFollowUnit = new TOrderTypeWithUnit(true);
      OrderFollowUnit.Name = new TLocalizedString();
      OrderFollowUnit.Name.Key = "FollowUnit";
      OrderFollowUnit.KillOrderIfTargetUnitKilled = true;
      odx.ODXDatabase.AddObject("/FollowUnit", OrderFollowUnit);


      // Hold and guard pass false to the constructor while attack position passes true, like
      // move-to-destination (true) and move-and-attack (false). The flag is interpreted by
      // TOrderTypeWithDestination.
      OrderHoldPosition = new TOrderTypeWithDestination(false);
      OrderHoldPosition.Name = new TLocalizedString();
      OrderHoldPosition.Name.Key = "HoldPosition";
      odx.ODXDatabase.AddObject("/HoldPosition", OrderHoldPosition);

      OrderGuardPosition = new TOrderTypeWithDestination(false);
      OrderGuardPosition.Name = new TLocalizedString();
      OrderGuardPosition.Name.Key = "GuardPosition";
      odx.ODXDatabase.AddObject("/GuardPosition", OrderGuardPosition);

      OrderAttackPosition = new TOrderTypeWithDestination(true);
      OrderAttackPosition.Name = new TLocalizedString();
      OrderAttackPosition.Name.Key = "AttackPosition";
      odx.ODXDatabase.AddObject("/AttackPosition", OrderAttackPosition);

      OrderUseArtifactOnUnit = new TOrderTypeWithUnitAndInt(true);
      OrderUseArtifactOnUnit.Name = new TLocalizedString();
      OrderUseArtifactOnUnit.Name.Key = "UseArtifactOnUnit";
      OrderUseArtifactOnUnit.KillOrderIfTargetUnitKilled = true;
      odx.ODXDatabase.AddObject("/UseArtifactOnUnit", OrderUseArtifactOnUnit);

      // OrderSkill and OrderUseArtifactOnUnit are not plain unit orders, but they are still
      // flagged to end when their target unit is killed.
      OrderSkill = new TOrderTypeWithAll(true);
      OrderSkill.Name = new TLocalizedString();
      OrderSkill.Name.Key = "UseSkill";
      OrderSkill.KillOrderIfTargetUnitKilled = true;
      odx.ODXDatabase.AddObject("/UseSkill", OrderSkill);

      OrderUseUnit = new TOrderTypeWithUnit(true);
      OrderUseUnit.Name = new TLocalizedString();
      OrderUseUnit.Name.Key = "UseUnit";
      OrderUseUnit.KillOrderIfTargetUnitKilled = true;
      odx.ODXDatabase.AddObject("/UseUnit", OrderUseUnit);
    }

  }
}
