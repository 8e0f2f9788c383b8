/*
 * Describes unit types and weapons from data and applies their effects in play. TUnitType builds
 * units through one factory hook, Init, an optional entry in world.ActionLog when world.PrepareLog
 * is set, then a master or slave hook chosen by world.IsMaster; its many virtual methods give
 * neutral defaults for subclasses to override. A hit is resolved in TUnitType.ApplyDamageFrom,
 * which marks alarm points, removes hit points and then asks the weapon for knockback, root and
 * mesmerize through CreatePuppetTrajectory and ApplyRootAndMez_IFP. TWeaponSplash picks the units
 * hit around an impact point, nearest first. Documentation text for splashes and weapons comes
 * from static delegates that must be assigned from outside, otherwise null is returned.
 */
using Common.Base;
using Common.Geom;
using Common.ODX;
using Common.Interface;
using System;


namespace Common.Unit
{
    /// <summary>
    /// Abstract base for a kind of unit: the [ODX] fields are the data-driven settings, and units
    /// of this type call back into it for radius, speed, vision, damage handling and lifecycle
    /// hooks.
    /// </summary>
    public abstract class TUnitType : TSuper
    {
        [ODX]
        public Localization.TLocalizedString Name;

        [ODX]
        public Generic.TList<TStateType> StateList;

        [ODX]
        public Generic.TList<TPropertyType> PropertyList;

        [ODX]
        public TBrain Brain;

        [ODX]
        public bool IsSelectionable;

        [ODX]
        public bool IsShootable;

        [ODX]
        public bool IsUsable;

        [ODX]
        public bool IsRaisableCadaver;

        [ODX]
        public bool ShouldAIShootAtIt;

        [ODX]
        public bool IsAlwaysVisibleIfNeutral;

        [ODX]
        public bool IsAlwaysVisibleIfNotNeutral;

        [ODX]
        public bool IsOnMinimap;

        /// <summary>
        /// Created in the constructor, so Dico never returns null; nothing in this class adds
        /// entries to it.
        /// </summary>
        Generic.TDictionary<TString, TSuper> m_Dico;

        public int IdAbsolute;

        public int IdVer;

        /// <summary>
        /// Unscaled radius; callers such as BoundingBox and the splash distance test multiply it by
        /// the unit's Scale.
        /// </summary>
        public abstract double RetrieveRadius();

        public Generic.TDictionary<TString, TSuper> Dico
        {
            get
            {
                return m_Dico;
            }
        }

        /// <summary>
        /// Every creation path (CreateUnitOnlyOnClient, CreateUnit, LoadUnit) calls this before
        /// Init, so a subclass can return a derived unit class.
        /// </summary>
        protected virtual TUnit InstanciateUnit()
        {
            return new TUnit();
        }

        public TUnitType()
            : base()
        {
            m_Dico = new Generic.TDictionary<TString, TSuper>();
        }

        /// <summary>
        /// Lightweight creation: id 0, no log entry, no position or scale and no After hook. When
        /// the type is always neutral and the given people is not, the first neutral people in
        /// world.PeopleList replaces it; if none exists the given people is kept.
        /// </summary>
        public TUnit CreateUnitOnlyOnClient(Common.World.TWorld world, Common.Unit.TPeople people)
        {
            var unit = InstanciateUnit();
            if (IsAlwaysNeutral() && !people.IsNeutral())
            {
                foreach (var pepl in world.PeopleList)
                {
                    if (pepl.IsNeutral())
                    {
                        people = pepl;
                        break;
                    }
                }
            }
            unit.Init(this, world, people, 0);
            return unit;
        }

        /// <summary>
        /// Full creation path. Neutral substitution works as in CreateUnitOnlyOnClient, then Init
        /// must run before the log command is built, because the command reads unit.Id and
        /// unit.People, which hold the given id and the possibly substituted people.
        /// </summary>
        public TUnit CreateUnit(Common.World.TWorld world, Common.Unit.TPeople people, Common.Geom.TVector2D position2D, Common.Geom.TVector2D orientation2D,
            double scale, int id)
        {
            var unit = InstanciateUnit();
            if (IsAlwaysNeutral() && !people.IsNeutral())
            {
                foreach (var pepl in world.PeopleList)
                {
                    if (pepl.IsNeutral())
                    {
                        people = pepl;
                        break;
                    }
                }
            }
            unit.Init(this, world, people, id);
            // The create command is only recorded when the world is preparing a log; the unit is
            // created the same way either way.
            if (world.PrepareLog)
            {
                Common.CommandProtocol.TCommandCreateUnit commandCreateUnit = new Common.CommandProtocol.TCommandCreateUnit();
                commandCreateUnit.PeopleId = unit.People.Id;
                commandCreateUnit.UnitId = unit.Id;
                commandCreateUnit.UnitType = this;
                world.ActionLog.AddCommand(commandCreateUnit);
            }
            // Position, orientation and scale are set after Init and logging and are not part of
            // the create command.
            unit.SetPositionOrientation(position2D, orientation2D);
            unit.Scale = scale;

            // Runs on every call; this method itself makes no IsMaster check.
            AfterCreateUnitOnMaster(unit);
            return unit;
        }

        /// <summary>
        /// Default means no ground footprint: a null polygon with both flags false.
        /// </summary>
        public virtual TPolygon2D RetrieveGroundCollision(TUnit unitNotToUseExceptForPolygon, out bool isGroundBlockedForLightUnit, out bool isStaticGroundOccupation)
        {
            isGroundBlockedForLightUnit = false;
            isStaticGroundOccupation = false;
            return null;
        }

        /// <summary>
        /// Default: no blocking polygon and vision not fully blocked.
        /// </summary>
        public virtual TPolygon2D_F RetrieveVisionBlockedPolygon(TUnit unit, out bool isVisionFullyBlocked)
        {
            isVisionFullyBlocked = false;
            return null;
        }

        public virtual double RetrieveSpeed(TUnit unit)
        {
            return 0;
        }

        /// <summary>
        /// Default vision radius is 0, while the out flag still says vision is stopped by
        /// obstacles.
        /// </summary>
        public virtual double RetrieveVisionRadius(TUnit unit, out bool isStopByObstacles)
        {
            isStopByObstacles = true;
            return 0;
        }

        /// <summary>
        /// Default is the large value 100000, the "big number" case the name allows for.
        /// </summary>
        public virtual double RetrieveFurtivityRadiusOrBigNumber(TUnit unit)
        {
            return 100000;
        }

        /// <summary>
        /// Default weapon reach is zero both ways, minimum included.
        /// </summary>
        public virtual double RetrieveMaxShootRadius(TUnit unit, out double minShootRadiusOrZero)
        {
            minShootRadiusOrZero = 0;
            return 0;
        }

        public virtual bool IsLightUnit()
        {
            return false;
        }

        public virtual bool IsAlwaysNeutral()
        {
            return false;
        }

        public virtual int RetrieveXP(TUnit unit)
        {
            return 0;
        }

        public virtual bool IsAvatar()
        {
            return false;
        }

        /// <summary>
        /// Overload that also hands out the bonus and skill array; the default gives null with
        /// false.
        /// </summary>
        public virtual bool IsAvatar(out TBonusAndSkillArray bonusAndSkillArray)
        {
            bonusAndSkillArray = null;
            return false;
        }

        public virtual void OnXPWon(TUnit unit, int xp, bool isLevelUp, TUnit targetUnitKilledOrNull)
        {
        }

        public virtual void OnWeaponXPWon(TUnit unit)
        {
        }

        /// <summary>
        /// Default accepts every hit whatever the random roll, agility or shooter.
        /// </summary>
        public virtual bool IsDamageDone(TUnit shooterOrNull, int shooterAgilityOrMinusOne, TUnit target, int randomIntBetweenZeroAnd99, Common.Interface.ILog loggerOrNull)
        {
            return true;
        }

        /// <summary>
        /// Resolves one hit on targetUnit in fixed order: alarm marks, critical flag, hit point
        /// loss, knockback and stun, root and mesmerize, then charm. The reported damageDone equals
        /// the damage passed in.
        /// </summary>
        public virtual void ApplyDamageFrom(TUnit targetUnit, int damage, bool isCritical, TUnit shooterUnitOrNull, TWeapon weaponOrNull, TPeople shooterPeopleOrNull, int randomIntBetweenZeroAnd99, bool canBeAvoidedWithAgility,
            out int damageDone)
        {
            // Alarms are only raised when a shooter unit is known; each non-neutral people not on
            // the shooter's team gets marks, and every non-neutral people does when
            // shooterPeopleOrNull is null.
            if (shooterUnitOrNull != null)
            {
                foreach (TPeople people in targetUnit.World.PeopleList)
                {
                    if (!people.IsNeutral())
                    {
                        if (shooterPeopleOrNull == null || !people.IsTeamWith(shooterPeopleOrNull))
                        {
                            // First mark is a box of size 12 around the shooter, stamped with the
                            // current game time.
                            people.AlarmPointGIS.Mark(new TBoundingBox2D(shooterUnitOrNull.Position2D, 12), shooterUnitOrNull.Position2D, shooterUnitOrNull.World.Scheduler.GameTimeInSeconds, 10, shooterUnitOrNull);
                            // For shooters farther than 6 away, a second mark of size 8 is placed
                            // 6 units from the target toward the shooter. Example: target at
                            // (0,0), shooter at (10,0) gives delta (1,0) and a mark at (6,0).
                            if (Common.Helper.THelperGeom.Distance2D(shooterUnitOrNull.Position2D, targetUnit.Position2D) > 6)
                            {
                                TVector2D delta = shooterUnitOrNull.Position2D.Remove(targetUnit.Position2D).Normalize();
                                TVector2D alarmPosition = targetUnit.Position2D.Add(delta.Multiply(6));
                                people.AlarmPointGIS.Mark(new TBoundingBox2D(alarmPosition, 8), alarmPosition, shooterUnitOrNull.World.Scheduler.GameTimeInSeconds, 10, shooterUnitOrNull);
                            }
                        }
                    }
                }
            }
            // The critical flag is sent through SetFreeValue, so it is logged and reaches client
            // data like any other free value, and only for positive damage.
            if (isCritical && damage > 0)
            {
                targetUnit.UnitType.SetFreeValue(targetUnit, new Common.Helper.TFreeValueCritical());
            }

            // Hit points go down by the damage through a negative delta; the target may be marked
            // Killed here, which the following checks read.
            Common.Helper.THelperPV.AddOrRemovePV(targetUnit, -damage, shooterPeopleOrNull, true);
            // Weapon side effects need a living target, positive damage and a weapon.
            if (!targetUnit.Killed && damage > 0 && weaponOrNull != null)
            {
                // A weapon with a nonzero KickMinDistance pushes even an invulnerable target;
                // otherwise invulnerability prevents the push.
                if ((weaponOrNull.KickMinDistance > 0) || !Common.Helper.THelperRootMez.IsInvulnerable(targetUnit) )
                {
                    // The current trajectory is dropped and replaced by the puppet one, which is
                    // null when the weapon rolls neither distance nor stun.
                    targetUnit.Trajectory = null;
                    targetUnit.PuppetTrajectory = weaponOrNull.CreatePuppetTrajectory(targetUnit, shooterUnitOrNull, damage);
                    // A skill in progress is cancelled by the push, while other orders are kept.
                    if ((targetUnit.FirstOrder != null) && targetUnit.FirstOrder.OrderType == TAIConst.OrderSkill)
                    {
                        targetUnit.FirstOrder.Kill();
                    }
                }

                // Root and mesmerize are evaluated separately from the push, and are skipped
                // entirely for an invulnerable target.
                if ( !Common.Helper.THelperRootMez.IsInvulnerable(targetUnit) )
                {
                    weaponOrNull.ApplyRootAndMez_IFP(targetUnit);
                    // Any weapon able to mesmerize, stun or root then gives the target an
                    // invulnerability of 15 after the effects are applied, so this hit's effects
                    // land first and hits during that window take the invulnerable branches above.
                    if ((weaponOrNull.MesmerizeMinTime > 0) || (weaponOrNull.StunMinTime > 0) || (weaponOrNull.RootMinTime > 0))
                    {
                        Common.Helper.THelperRootMez.ApplyInvulnerability_IFP(targetUnit, 15);
                    }
                }
            }

            // Charms only go on living targets in the soldier selection category.
            if (!targetUnit.Killed && weaponOrNull != null && weaponOrNull.CharmType != null && targetUnit.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.UnitSoldier)
            {
                targetUnit.LaunchCharm(weaponOrNull.CharmType, 0, false, shooterUnitOrNull);
            }

            damageDone = damage;
        }

        /// <summary>
        /// Called by CreateUnit after position and scale are set.
        /// </summary>
        protected virtual void AfterCreateUnitOnMaster(TUnit unit)
        {
        }

        /// <summary>
        /// LoadUnit calls this one on the master and AfterLoadUnitOnSlave otherwise.
        /// </summary>
        protected virtual void AfterLoadUnitOnMaster(TUnit unit)
        {
        }

        protected virtual void AfterLoadUnitOnSlave(TUnit unit)
        {
        }

        /// <summary>
        /// OnKill chooses between this hook and OnKillUnitOnSlave by world.IsMaster.
        /// </summary>
        protected virtual void OnKillUnitOnMaster(TUnit unit)
        {
        }

        protected virtual void OnKillUnitOnSlave(TUnit unit)
        {
        }

        public virtual void OnPeopleChange(TUnit unit, TPeople oldPeople, TPeople newPeople)
        {
        }

        /// <summary>
        /// Returns a new empty list on each call, so callers may modify it.
        /// </summary>
        public virtual Generic.TList<TOrderType> AllowedOrderTypeList()
        {
            return new Generic.TList<TOrderType>();
        }

        public virtual Common.ODX.TAbstractTypeControler ScriptingCommandList()
        {
            return null;
        }

        /// <summary>
        /// Default returns a fresh empty info object; unitOrNull is not read.
        /// </summary>
        public virtual TDynamicInfo GetDynamicInfo(TUnit unitOrNull)
        {
            var result = new TDynamicInfo();
            return result;
        }

        public virtual int RetrieveOnNewOrderFXFeedbackCommand_OrZero()
        {
            return 0;
        }

        /// <summary>
        /// -1 means "no agility", matching the shooterAgilityOrMinusOne parameter of IsDamageDone.
        /// </summary>
        public virtual int RetrieveAgilityOrMinusOne( TUnit unitOrNull)
        {
            return -1;
        }

        /// <summary>
        /// The category decides charm eligibility in ApplyDamageFrom and the DoNotHitBuildings
        /// filter in TWeaponSplash.
        /// </summary>
        public virtual EUnitTypeSelectionCategory SelectionCategory()
        {
            return EUnitTypeSelectionCategory.UnitSoldier;
        }

        /// <summary>
        /// Read by OnKill to decide whether the world's last-active-unit-killed time is updated.
        /// </summary>
        public virtual bool IsActive()
        {
            return false;
        }

        public virtual EUnitTypeLoadOrder LoadOrder()
        {
            return EUnitTypeLoadOrder.Other;
        }

        public virtual void UseArtifact(TUnit unit, int idArtifact, TUnit targetUnit, TVector2D targetPosition, int randomIntBetweenZeroAnd99)
        {
        }

        /// <summary>
        /// On the master an active unit's death stamps GameTimeLastActiveUnitKilled before the
        /// master hook runs; slaves only run their own hook.
        /// </summary>
        internal void OnKill(TUnit unit)
        {
            if (unit.World.IsMaster)
            {
                if (IsActive())
                {
                    unit.World.GameTimeLastActiveUnitKilled = unit.World.Scheduler.GameTimeInSeconds;
                }
                OnKillUnitOnMaster(unit);
            }
            else
            {
                OnKillUnitOnSlave(unit);
            }
        }

        /// <summary>
        /// Rebuilds a unit under a known id: no neutral substitution, no position or scale, but the
        /// same create command as CreateUnit when logging, then the master or slave load hook.
        /// </summary>
        public TUnit LoadUnit(Common.World.TWorld world, Common.Unit.TPeople people, int id)
        {
            var unit = InstanciateUnit();
            unit.Init(this, world, people, id);
            if (world.PrepareLog)
            {
                Common.CommandProtocol.TCommandCreateUnit commandCreateUnit = new Common.CommandProtocol.TCommandCreateUnit();
                commandCreateUnit.PeopleId = unit.People.Id;
                commandCreateUnit.UnitId = unit.Id;
                commandCreateUnit.UnitType = this;
                world.ActionLog.AddCommand(commandCreateUnit);
            }
            if (world.IsMaster)
            {
                AfterLoadUnitOnMaster(unit);
            }
            else
            {
                AfterLoadUnitOnSlave(unit);
            }
            return unit;
        }

        /// <summary>
        /// Records the value in the action log when logging, and on a non-master unit that has
        /// client data also passes it to that data; on the master nothing else happens in this base
        /// version.
        /// </summary>
        public virtual void SetFreeValue(TUnit unit, TSuper freeValue)
        {
            if (unit.World.PrepareLog)
            {
                Common.CommandProtocol.TCommandSetFreeValue commandSetFreeValue = new Common.CommandProtocol.TCommandSetFreeValue();
                commandSetFreeValue.UnitId = unit.Id;
                commandSetFreeValue.FreeValue = freeValue;
                unit.World.ActionLog.AddCommand(commandSetFreeValue);
            }
            if (!unit.IsMaster && unit.UnitClientData != null)
            {
                unit.UnitClientData.SetFreeValue(freeValue);
            }
        }

        public virtual void AfterKillNaturalDeathOnMaster(TUnit unit)
        { 
        }

        /// <summary>
        /// Default types have no skills: null list, null lookup and index -1.
        /// </summary>
        public virtual Generic.TList<TSkill> SkillListOrNull(TUnit unit, bool includeLevel0 = false)
        {
            return null;
        }

        public virtual TSkill FindSkillOrNull(TUnit unit, int skillIndex)
        {
            return null;
        }

        public virtual int FindIndexOfSkill(TUnit unit, TSkill skill)
        {
            return -1;
        }

        /// <summary>
        /// Box centred on the unit with the scaled radius; scale 2 and radius 0.5 give 1.
        /// </summary>
        public virtual TBoundingBox2D BoundingBox(TUnit unit)
        {
            return new TBoundingBox2D(unit.Position2D, unit.Scale * this.RetrieveRadius());
        }

        public virtual string GetDisplayableNameOrNull(TUnit unit, Common.Avatar.IGetI18NValue getI8NValue)
        {
            return null;
        }

        public virtual int GetIconImageVerOrZero(TUnit unit)
        { 
            return 0;
        }

        /// <summary>
        /// True for units without thinking AI, or whose current order is an attack-unit or
        /// attack-unit-once order.
        /// </summary>
        public virtual bool ShouldScanFriendUnits(TUnit unit)
        {
            return unit.NoThinkingAI || (((unit.FirstOrder != null) && ((unit.FirstOrder.OrderType == TAIConst.OrderAttackUnit) || (unit.FirstOrder.OrderType == TAIConst.OrderAttackUnitOnce))));
        }

        /// <summary>
        /// Gives the point to scan around for an attack-position order (its destination) or a skill
        /// order (the target unit's position when one is set, else the destination); in every other
        /// case it returns false with a zero vector.
        /// </summary>
        public virtual bool ShouldScanTargetPosition(TUnit unit, out TVector2D targetPosition)
        {
            if (unit.FirstOrder != null)
            { 
                if ( unit.FirstOrder.OrderType == TAIConst.OrderAttackPosition)
                {
                    targetPosition = (unit.FirstOrder as TOrderWithDestination).Destination;
                    return true;
                }
                else
                    if (unit.FirstOrder.OrderType == TAIConst.OrderSkill)
                    {
                        var orderWithAll = unit.FirstOrder as TOrderWithAll;
                        if (orderWithAll.UnitValue != null)
                        {
                            targetPosition = orderWithAll.Unit.Position2D;
                        }
                        else
                        {
                            targetPosition = orderWithAll.Destination;
                        }
                        return true;
                    }
            }

            targetPosition = TVector2D.Zero;
            return false;
        }

        public virtual bool AllowLongPathfinding()
        {
            return true;
        }

        public virtual bool IsFlying()
        {
            return false;
        }
    }
    /// <summary>
    /// Abstract tag mapping a weapon to the graphic category enum read by the Category property.
    /// </summary>
    public abstract class TWeaponGraphicCategory : TSuper
    {
        public TWeaponGraphicCategory()
            : base()
        {
        }

        public abstract EWeaponGraphicCategory Category
        {
            get;
        }
    }
    /// <summary>
    /// Abstract experience family of a weapon; each subclass reads and increments its own counter
    /// in the caracteristics and supplies its icon, text and dynamic info key.
    /// </summary>
    public abstract class TWeaponXPCategory : TSuper
    {
        public TWeaponXPCategory()
            : base()
        {
        }

        public abstract bool IsMagic
        {
            get;
        }

        public abstract bool IsBruteForce
        {
            get;
        }

        public abstract void IncXP(Common.Avatar.TCaracteristics caracteristics);
        public abstract int GetXP(Common.Avatar.TCaracteristics caracteristics);
        public abstract int Icon();
        public abstract TDynamicInfoKey DynamicInfoKey();
        public abstract string Text();
        public abstract string KongregateStatKey();

        public abstract bool IsMelee
        { 
            get;
        }

        public abstract bool IsProjectile
        {
            get;
        }

        public abstract bool IsAttackMagic
        {
            get;
        }
    }
    /// <summary>
    /// Area effect attached to a weapon: which units around the impact are also hit, how far and
    /// how many.
    /// </summary>
    [ODXDoc(Name = "Splash", Tip="Splash damage description.")]
    public class TWeaponSplash : TSuper
    {
        /// <summary>
        /// Static delegate shared by all splashes; GetDoc returns null until it is assigned.
        /// </summary>
        public static Func<TWeaponSplash, Common.Avatar.IGetI18NValue, TInterfaceBuilder> m_FuncGetDoc;

        [ODX]
        [ODXConstraintIsDoubleBorne(Min=0.01, Max=10, Tip="Damage will be applied to all units near target within given radius.")]
        public double SplashRadius;

        [ODX]
        [ODXConstraintIsBoolean(Tip="Apply splash on Shooter friends.")]
        public bool HitShooterFriends;

        [ODX]
        [ODXConstraintIsBoolean(Tip="Apply splash on Shooter enemies.")]
        public bool HitShooterEnemies;

        [ODX]
        [ODXConstraintIsBoolean(Tip="Apply splash on neutral units.")]
        public bool HitNeutral;

        [ODX]
        [ODXConstraintIsBoolean(Tip="Does not apply splash on buildings.")]
        public bool DoNotHitBuildings;

        [ODX]
        [ODXConstraintIsIntPositiveOrZero(Tip="Maximum number of units hit, or zero if infinite")]
        public int MaximumNumberOfUnitHit;

        [ODX]
        [ODXConstraintIsFXNullOrFinite(Tip="FX to play on ground at target when reached")]
        public int FXOnGround;

        /// <summary>
        /// At least one of the three hit categories must be enabled, or the splash could never hit
        /// anything; DoNotHitBuildings does not count.
        /// </summary>
        [ODXConstraintMethod]
        public bool IsConstraintMultiOk(out string error)
        {
            if (!HitNeutral && !HitShooterEnemies && !HitShooterFriends)
            {
                error = "HitNeutral or HitShooterEnemies or HitShooterFriends should be defined";
                return false;
            }
            error = null;
            return true;
        }

        public TWeaponSplash()
            : base()
        {
        }

        /// <summary>
        /// DoNotHitBuildings is not a parameter and stays false here.
        /// </summary>
        public TWeaponSplash(double splashRadius, bool hitShooterFriends, bool hitShooterEnemies, bool hitNeutral,
            int maximumNumberOfUnitHit, int fxOnGround)
            : base()
        {
            SplashRadius = splashRadius;
            HitShooterFriends = hitShooterFriends;
            HitShooterEnemies = hitShooterEnemies;
            HitNeutral = hitNeutral;
            MaximumNumberOfUnitHit = maximumNumberOfUnitHit;
            FXOnGround = fxOnGround;            
        }

        /// <summary>
        /// Builds a new combined splash without changing either operand: hit flags are OR-ed,
        /// buildings are excluded only if both exclude them, radii add up and the larger unit limit
        /// wins.
        /// </summary>
        public TWeaponSplash Add(TWeaponSplash addedSplash)
        { 
            TWeaponSplash result = new TWeaponSplash();
            result.HitNeutral = HitNeutral | addedSplash.HitNeutral;
            result.HitShooterFriends = HitShooterFriends | addedSplash.HitShooterFriends;
            result.HitShooterEnemies = HitShooterEnemies | addedSplash.HitShooterEnemies;
            result.DoNotHitBuildings = DoNotHitBuildings & addedSplash.DoNotHitBuildings;
            // Radii add rather than taking the maximum: 1.5 plus 0.5 gives 2.
            result.SplashRadius = SplashRadius + addedSplash.SplashRadius;
            // Example: limits 2 and 5 give 5; limits 0 and 3 give 3.
            result.MaximumNumberOfUnitHit = System.Math.Max(MaximumNumberOfUnitHit, addedSplash.MaximumNumberOfUnitHit);
            // Only this instance's ground FX is kept; the added splash's FX is not used.
            result.FXOnGround = FXOnGround;
            return result;
        }

        /// <summary>
        /// Returns the units hit around targetPosition, nearest first and capped at
        /// MaximumNumberOfUnitHit. The grid query is a coarse box, so each candidate is then
        /// checked exactly.
        /// </summary>
        public Generic.TList<TUnit> RetrieveSortedHitUnitList(
            Common.World.TWorld world,
            TUnit targetUnitToExcludeOrNull,
            TVector2D targetPosition,
            TPeople shooterPeople,
            Func<TUnit, bool> additionalFilterToKeepUnitOrNull)
        {
            Generic.TListStruct10<TUnit> touchedUnitList = new Generic.TListStruct10<TUnit>();
            world.UnitGrid.Select(new TBoundingBox2D(targetPosition, SplashRadius), ref touchedUnitList);
            Generic.TList<TUnit> resultUnitList = new Generic.TList<TUnit>();
            for (int i = 0; i < touchedUnitList.Count; ++i)
            {
                TUnit touchedUnit = touchedUnitList[i];
                // Candidates are dropped when they are the excluded target, killed, not shootable
                // or not started. The distance test reaches the unit's edge: with SplashRadius 2
                // and a unit of scale 1 and radius 0.5, a centre 2.4 away is kept and one 2.6 away
                // is not.
                if (touchedUnit != targetUnitToExcludeOrNull &&
                    (!(touchedUnit.Killed || (!touchedUnit.UnitType.IsShootable)) &&
                    touchedUnit.Started &&
                    (Common.Helper.THelperGeom.Distance2D(targetPosition, touchedUnit.Position2D) <= (SplashRadius + (touchedUnit.Scale * touchedUnit.UnitType.RetrieveRadius())))))
                {
                    // Building and caller filters run before the team checks, so rejected units
                    // are never counted toward the limit.
                    if (DoNotHitBuildings && (touchedUnit.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.UnitBuilding))
                        continue;
                    
                    if (additionalFilterToKeepUnitOrNull != null && !additionalFilterToKeepUnitOrNull(touchedUnit))
                        continue;

                        // The else-if chain tests neutral, then friends, then enemies, adding each
                        // unit at most once even when it matches several categories.
                        if (HitNeutral && touchedUnit.People.IsNeutral())
                        {
                            resultUnitList.Add(touchedUnit);
                        }
                        else if (HitShooterFriends && touchedUnit.People.IsTeamWith(shooterPeople))
                        {
                            resultUnitList.Add(touchedUnit);
                        }
                        else if (HitShooterEnemies && touchedUnit.People.ShootAt(shooterPeople))
                        {
                            resultUnitList.Add(touchedUnit);
                        }
                }
            }
            // Sorting before trimming makes the cap keep the nearest units.
            resultUnitList.Sort(new Filter.TUnitComparerDistanceToPosition(targetPosition));
            // Zero means no limit. With a limit of 3 and 5 matches, the 2 farthest are removed.
            while (MaximumNumberOfUnitHit > 0 && resultUnitList.Count > MaximumNumberOfUnitHit)
            {
                resultUnitList.RemoveAt(resultUnitList.Count - 1);
            }
            return resultUnitList;
        }

        public TInterfaceBuilder GetDoc(Common.Avatar.IGetI18NValue getI18NValue)
        {
            if (m_FuncGetDoc != null)
            {
                return m_FuncGetDoc(this, getI18NValue);
            }
            return null;
        }
    }
    /// <summary>
    /// Abstract rule giving where a hit's impact FX appears, from the shooter position and the
    /// target unit.
    /// </summary>
    public abstract class TWeaponImpactLocation : TSuper
    {
        public TWeaponImpactLocation()
            : base()
        {
        }

        public abstract Common.Geom.TVector2D GetImpactLocation(Common.Geom.TVector2D shooterPosition, Common.Unit.TUnit targetUnit);
    }
    /// <summary>
    /// Abstract weapon description: reach, damage, critical chance, knockback, stun, root and
    /// mesmerize ranges, plus optional splash and charm. Copies are made through FillCopy or
    /// FillByCopyFromSelf.
    /// </summary>
    public abstract class TWeapon : TSuper
    {
        [ODX]
        [ODXConstraintIsDoubleBorne(Min=0.1, Max=15, Tip="Only units within this radius can be targetted, from center of shooting unit to border of target.")]
        public double ShootRadius;
        
        [ODX]
        [ODXConstraintIsDoubleBorne(Min=0, Max=15, Tip="Can't shoot at closer units.")]
        public double MinShootRadius;

        [ODX]
        [ODXConstraintIsBoolean(Tip="Can unit shoot at target seen by friend units but not itself?")]
        public bool IsShootNotDirect;

        [ODX]
        [ODXConstraintIsIntPositiveOrZero(Tip="Mana Cost, for magic weapons")]
        public int ManaCost;

        [ODX]
        [ODXConstraintIsDoubleBorne(Min=1, Max=10000, Tip="Damage amount applied to target unit.")]
        public double Damage;

        [ODX]
        [ODXConstraintIsDoubleBorne(Min=0, Max=100, Tip="Ramdom damage in percent of given damage.")]
        public double DamagePercentRandom;

        [ODX]
        [ODXConstraintIsDoubleBorne(Min=0, Max=100, Tip="Percent of critical damage.")]
        public double PercentCritical;

        [ODX]
        [ODXConstraintIsDoubleBorne(Min=0, Max=5, Tip="Target units kicked at this minimum distance.")]
        public double KickMinDistance;
        
        [ODX]
        [ODXConstraintIsDoubleBorne(Min=0, Max=5, Tip="Target units kicked at this maximum distance.")]
        public double KickMaxDistance;

        [ODX]
        [ODXConstraintIsDoubleBorne(Min=0, Max=10, Tip="Target units stunned for this minimum time.")]
        public double StunMinTime;
        
        [ODX]
        [ODXConstraintIsDoubleBorne(Min=0, Max=10, Tip="Target units stunned for this maximum time.")]
        public double StunMaxTime;

        [ODX]
        [ODXConstraintIsDoubleBorne(Min=0, Max=10, Tip="Target units rooted for this minimum time.")]
        public double RootMinTime;
        
        [ODX]
        [ODXConstraintIsDoubleBorne(Min=0, Max=10, Tip="Target units rooted for this maximum time.")]
        public double RootMaxTime;

        [ODX]
        [ODXConstraintIsDoubleBorne(Min=0, Max=10, Tip="Target units mesmerized for this minimum time.")]
        public double MesmerizeMinTime;
        
        [ODX]
        [ODXConstraintIsDoubleBorne(Min=0, Max=10, Tip="Target units mesmerized for this maximum time.")]
        public double MesmerizeMaxTime;

        [ODX]
        [ODXConstraintIsObjectNullOrConstraintOK(Tip="Splash description.")]
        public TWeaponSplash Splash;

        [ODX]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip="Impact FX location.")]
        public TWeaponImpactLocation ImpactLocation;

        [ODX]
        [ODXConstraintIsObjectNullOrConstraintOK(Tip = "Charm to launch on target.")]
        public TCharmType CharmType;

        public static double MIN_SHOOT_RADIUS_MULTIPLAYER = 2;

        public TWeaponGraphicCategory GraphicCategory;

        public TWeaponXPCategory XPCategory;

        public bool IsHealingWeapon;

        /// <summary>
        /// Agility stored plus one, so zero can mean "none"; FillByCopyFromSelf stores agility + 1
        /// and FillCopy stores 1, agility 0 under this encoding.
        /// </summary>
        public int ShooterAgilityPlusOneOrZero;


        /// <summary>
        /// Static delegate used by FillDoc; FillDoc returns null until it is set.
        /// </summary>
        public static FuncFillWeaponDoc m_FuncFillDoc;


        public abstract TDynamicInfoItem GetDynamicInfo(double damageMultiplicator);

        public abstract TWeapon Copy();

        public abstract TWeapon CopyAndAddBonus(
            double radiusMultiplicator, double damageBonus, double damageMultiplicatorWeaponXP, double percentCriticalBonus, int shooterAgility);

        public abstract TInterfaceBuilder GetDoc(Common.Avatar.IGetI18NValue getI18NValue, bool isSmall, int echelon);

        public abstract TWeaponXPCategory CalculateDefaultXPCategory();

        /// <summary>
        /// Each max must be at least its min, which keeps the rolls in CreatePuppetTrajectory and
        /// ApplyRootAndMez_IFP between the two bounds.
        /// </summary>
        [ODXConstraintMethod]
        public bool IsConstraintMultiOk(out string error)
        {
            if (KickMaxDistance < KickMinDistance)
            {
                error = "KickMaxDistance should be greater than or equal to KickMinDistance";
                return false;
            }
            if (StunMinTime > StunMaxTime)
            {
                error = "StunMaxTime should be greater than or equal to StunMinTime";
                return false;
            }
            if (RootMinTime > RootMaxTime)
            {
                error = "RootMaxTime should be greater than or equal to RootMinTime";
                return false;
            }
            if (MesmerizeMinTime > MesmerizeMaxTime)
            {
                error = "MesmerizeMaxTime should be greater than or equal to MesmerizeMinTime";
                return false;
            }
            error = null;
            return true;
        }

        public TWeapon()
            : base()
        {
        }

        /// <summary>
        /// Copies settings onto another weapon; Splash, ImpactLocation, CharmType and the
        /// categories are object references, so the copy shares those objects with this weapon.
        /// </summary>
        protected virtual void FillCopy(TWeapon weapon)
        {
            weapon.Damage = Damage;
            weapon.DamagePercentRandom = DamagePercentRandom;
            weapon.PercentCritical = PercentCritical;
            weapon.ManaCost = ManaCost;
            weapon.KickMaxDistance = KickMaxDistance;
            weapon.KickMinDistance = KickMinDistance;
            weapon.StunMinTime = StunMinTime;
            weapon.StunMaxTime = StunMaxTime;
            weapon.RootMinTime = RootMinTime;
            weapon.RootMaxTime = RootMaxTime;
            weapon.MesmerizeMinTime = MesmerizeMinTime;
            weapon.MesmerizeMaxTime = MesmerizeMaxTime;
            weapon.ShootRadius = ShootRadius;
            weapon.IsShootNotDirect = IsShootNotDirect;
            weapon.Splash = Splash;
            weapon.ShooterAgilityPlusOneOrZero = 1;
            weapon.GraphicCategory = GraphicCategory;
            weapon.XPCategory = XPCategory;
            weapon.IsHealingWeapon = IsHealingWeapon;
            weapon.ImpactLocation = ImpactLocation;
            weapon.CharmType = CharmType;
        }

        /// <summary>
        /// Same as FillCopy but scales ShootRadius and encodes the shooter agility. Example: radius
        /// 5 with multiplier 1.2 gives 6, and agility 3 is stored as 4.
        /// </summary>
        protected void FillByCopyFromSelf(TWeapon weapon, double radiusMultiplicator, int shooterAgility)
        {
            weapon.Damage = Damage;
            weapon.DamagePercentRandom = DamagePercentRandom;
            weapon.PercentCritical = PercentCritical;
            weapon.ManaCost = ManaCost;
            weapon.KickMaxDistance = KickMaxDistance;
            weapon.KickMinDistance = KickMinDistance;
            weapon.StunMinTime = StunMinTime;
            weapon.StunMaxTime = StunMaxTime;
            weapon.RootMinTime = RootMinTime;
            weapon.RootMaxTime = RootMaxTime;
            weapon.MesmerizeMinTime = MesmerizeMinTime;
            weapon.MesmerizeMaxTime = MesmerizeMaxTime;
            weapon.ShootRadius = ShootRadius * radiusMultiplicator;
            weapon.IsShootNotDirect = IsShootNotDirect;
            weapon.Splash = Splash;
            weapon.ShooterAgilityPlusOneOrZero = shooterAgility + 1;
            weapon.GraphicCategory = GraphicCategory;
            weapon.XPCategory = XPCategory;
            weapon.IsHealingWeapon = IsHealingWeapon;
            weapon.ImpactLocation = ImpactLocation;
            weapon.CharmType = CharmType;
        }

        protected TInterfaceBuilder FillDoc(double damage, double damagePercentRandom, Common.Avatar.IGetI18NValue getI18NValue, bool isSmall, int echelon)
        {
            if (m_FuncFillDoc != null)
            {
                return m_FuncFillDoc(this, damage, damagePercentRandom, getI18NValue, isSmall, echelon);
            }
            return null;
        }

        /// <summary>
        /// Rolls a knockback distance and a stun time, each between its min and max from
        /// RandomDoubleBetweenZeroAndOne, and returns null when both are zero.
        /// </summary>
        public Common.Delaunay.TTrajectory CreatePuppetTrajectory( TUnit targetUnit, TUnit shooterUnitOrNull, int damageDone)
        {
            double distance = KickMinDistance + RandomDoubleBetweenZeroAndOne() * (KickMaxDistance - KickMinDistance);
            double stunTime = StunMinTime + RandomDoubleBetweenZeroAndOne() * (StunMaxTime - StunMinTime);
            if ((distance > 0) || (stunTime > 0))
            {
                TVector2D dest;
                // Without a shooter the target is pushed backward along its own orientation;
                // otherwise directly away from the shooter.
                if (shooterUnitOrNull == null)
                {
                    dest = targetUnit.Position2D.Add(targetUnit.Orientation2D.Multiply(-distance));
                }
                else
                {
                    // NormalizeOrSetToDefault covers shooter and target at the same point, where a
                    // zero vector cannot be normalized.
                    TVector2D delta = (targetUnit.Position2D.Remove(shooterUnitOrNull.Position2D)).NormalizeOrSetToDefault();
                    dest = targetUnit.Position2D.Add(delta.Multiply(distance));
                }
                Common.Delaunay.TTrajectory result = new Common.Delaunay.TTrajectory(dest);
                // Distance times 3 is passed to InitPuppet with the stun time. Example: kick 1 to
                // 3 rolled at 0.5 gives distance 2, so a target at (5,0) hit from (0,0) goes to
                // (7,0) and 6 is passed.
                result.InitPuppet(targetUnit.World.Scheduler.GameTimeInSeconds, distance * 3, targetUnit.Position2D, stunTime);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Root and mesmerize use separate rolls and each is applied only when its rolled time is
        /// positive, so a weapon can root without mesmerizing.
        /// </summary>
        public void ApplyRootAndMez_IFP(TUnit targetUnit )
        {
            var timeRoot = RootMinTime + RandomDoubleBetweenZeroAndOne() * (RootMaxTime - RootMinTime);
            if (timeRoot > 0)
            {
                Common.Helper.THelperRootMez.ApplyRoot_IFP(targetUnit, timeRoot);
            }
            var timeMez = MesmerizeMinTime + RandomDoubleBetweenZeroAndOne() * (MesmerizeMaxTime - MesmerizeMinTime);
            if (timeMez > 0)
            {
                Common.Helper.THelperRootMez.ApplyMez_IFP(targetUnit, timeMez);
            }
        }
    }
}
