/*
 * Defines designer-configured data types that are checked by the ODX attributes and their
 * constraint methods: how shoot FX timing splits into pre- and post-damage delays, detection
 * surfaces with an optional friend or enemy filter, unit price, quantity, random and loot entries,
 * and two concrete weapons with their graphic, impact and XP categories. The weapons turn their
 * configured fields into commands. The client gets an FX command, and the server gets a damage or
 * artifact-use command, or for melee damage possibly a do-nothing command. The projectile variant
 * can put a wait sized by distance over speed ahead of its damage and artifact-use steps. Both
 * weapons also produce stat copies with bonuses applied and min/max damage info. One static flag,
 * TLootQuantity.NO_LOOT, is shared by every loot entry and switches all loot off.
 */
using System;
using Common.CommandBase;
using Common.Generic;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Common.CommandIAClient;
using UnitTemplate.Helper;
using Common.CommandIA;
using Common.CommandProtocol;
using Common.Geom;
using Common.Avatar;
using Message.Interface;
using Message.Ressource;
using Common.Helper;
using Common.World;

namespace UnitTemplate.Common {

    //========================================================================
    // FX on shoot
    //========================================================================
    [ODXDoc(Name = "PreShootFX and PostShootFX", Tip = "Define two FX, one before damage and one after.")]
    public class TShootFX_PreAndPostFX : TShootFX {

        /// <summary>
        /// Unlike PostShootFX, this FX's constraint allows zero; its minimum duration becomes the
        /// whole pre-shoot delay.
        /// </summary>
        [ODX()]
        [ODXConstraintIsFXConstant(Tip = "FX for shooting before bullet creation.")]
        public int PreShootFX;
        [ODX()]
        [ODXConstraintIsFXConstantAndNotZero(Tip = "FX for shooting after bullet creation.")]
        public int PostShootFX;

        /// <summary>
        /// The dictionary must hold an entry keyed by PreShootFX; the delay before damage is that
        /// interval's minimum duration, with no proportion applied.
        /// </summary>
        public override double DurationPreShoot(TDictionary<int, TTimeInterval> dico) {
            return dico[PreShootFX].MinDuration;
        }

        public override double DurationPostShoot(TDictionary<int, TTimeInterval> dico) {
            return dico[PostShootFX].MinDuration;
        }

        /// <summary>
        /// Same result as the dictionary overload, but read from the loaded FX's schedule data;
        /// both overloads must agree for client and server timing to match.
        /// </summary>
        public override double DurationPreShoot(IRessourceLoader ressourceLoader) {
            return ressourceLoader.GetFX(PreShootFX).GetScheduleData().MinDuration;
        }

        public override double DurationPostShoot(IRessourceLoader ressourceLoader) {
            return ressourceLoader.GetFX(PostShootFX).GetScheduleData().MinDuration;
        }

        /// <summary>
        /// Plays the two FX back to back in a sequence, pre first then post, matching the two
        /// durations reported above.
        /// </summary>
        public override TCommand GetShootFX(IGetFXById getFXById) {
            TCommandSequence res = new TCommandSequence();
            res.List = new TList<TCommand>();
            res.List.Add(getFXById.GetFX(PreShootFX));
            res.List.Add(getFXById.GetFX(PostShootFX));
            return res;
        }
    }

    [ODXDoc(Name = "ShootFX and Time proportion to shoot", Tip = "Define one FX for damage, and when to apply damages.")]
    public class TShootFX_FXAndProportion : TShootFX {
        
        [ODXConstraintIsFXConstant(Tip = "FX for shooting.")]
        [ODX()]
        public int ShootFX;
        /// <summary>
        /// Splits one FX into the part before damage and the part after; 0 means damage at the very
        /// start and 1 at the very end.
        /// </summary>
        [ODX()]
        [ODXConstraintIsDoubleBorne(Min = 0.00, Max = 1.00, Tip = "When to apply damage during ShootFX.")]
        public double Proportion;

        /// <summary>
        /// With MinDuration 2.0 and Proportion 0.25 the pre-shoot delay is 0.5 and
        /// DurationPostShoot gives 1.5, so the two always sum to the FX's full minimum duration.
        /// </summary>
        public override double DurationPreShoot(TDictionary<int, TTimeInterval> dico) {
            return dico[ShootFX].MinDuration * Proportion;
        }

        public override double DurationPostShoot(TDictionary<int, TTimeInterval> dico) {
            return dico[ShootFX].MinDuration * (1.00- Proportion);
        }

        public override double DurationPreShoot(IRessourceLoader ressourceLoader) {
            return ressourceLoader.GetFX(ShootFX).GetScheduleData().MinDuration * Proportion;
        }

        public override double DurationPostShoot(IRessourceLoader ressourceLoader) {
            return ressourceLoader.GetFX(ShootFX).GetScheduleData().MinDuration * (1.00 - Proportion);
        }

        /// <summary>
        /// Only one FX is played; the split between pre and post exists solely in the durations
        /// returned above.
        /// </summary>
        public override TCommand GetShootFX(IGetFXById getFXById) {
            return getFXById.GetFX(ShootFX);
        }

    }

    //========================================================================
    // TSurface is defined by an abstract geometrical form.
    //========================================================================
    public abstract class TSurface : TSuper {

        /// <summary>
        /// At most one of the two filters may be TRUE, which IsConstraintMultiOk enforces; with
        /// both FALSE every unit is kept.
        /// </summary>
        [ODX()]
        [ODXConstraintIsBoolean(Tip = "If set to TRUE, only friend units will be detected")]
        public bool OnlyFriendUnits;
        [ODXConstraintIsBoolean(Tip = "If set to TRUE, only enemy units will be detected")]
        [ODX()]
        public bool OnlyEnemyUnits;
        /// <summary>
        /// Derived surfaces return their area in world space, and Intersect must first apply
        /// KeepTarget so the friend or enemy filter is honoured.
        /// </summary>
        public abstract TBoundingBox2D GetBoundingBox(TUnit supportUnit);
        public abstract Boolean Intersect(TUnit supportUnit, TUnit targetUnit);

        /// <summary>
        /// Validation hook for the ODX constraints: rejects the contradictory pair of filters and
        /// sets error to null on success.
        /// </summary>
        [ODXConstraintMethod()]
        public bool IsConstraintMultiOk(out string error) {
            if (OnlyEnemyUnits && OnlyFriendUnits){
                error = "OnlyEnemyUnits and OnlyFriendUnits can't be both TRUE";
                return false;
            }
            error = null;
            return true;
        }

        /// <summary>
        /// OnlyFriendUnits is tested first, so it wins if both flags were set; friend uses
        /// IsTeamWith, enemy uses ShootAt on the two units' People.
        /// </summary>
        protected bool KeepTarget(TUnit supportUnit, TUnit targetUnit) {
            if (OnlyFriendUnits) {
                return supportUnit.People.IsTeamWith(targetUnit.People);
            } else if (OnlyEnemyUnits) {
                return supportUnit.People.ShootAt(targetUnit.People);
            } else {
                return true;
            }
        }
    }

    [ODXDoc(Name = "Polygon", Tip = "Polygon with same position/orientation/scale than unit.")]
    public class TSurface_Polygon : TSurface {

        /// <summary>
        /// Stored as text and parsed again on every call, in local unit coordinates before scaling.
        /// </summary>
        [ODX()]
        [ODXConstraintIsPolygonNotNull(Tip = "Polygon.")]
        public string Polygon;

        /// <summary>
        /// Parses the polygon, scales it by the template's DefaultSize, then applies the product of
        /// the local-to-world matrix (position, orientation, scale) and the symmetry matrix before
        /// taking the bounds; no friend or enemy filter applies here.
        /// </summary>
        public override TBoundingBox2D GetBoundingBox(TUnit supportUnit) {
            TPolygon2D pol = TPolygon2D.ConvertStringToPolygon(Polygon);
            pol = pol.Scale(THelperUnitTemplateData.GetUnitTemplateData(supportUnit).DefaultSize);
            TMatrix2D mat = TMatrix2D.CreateLocalToWorld(supportUnit.Position2D, supportUnit.Orientation2D, supportUnit.Scale);
            TMatrix2D matSym = TMatrix2D.CreateSymetry(supportUnit.HorizontalSymetry, supportUnit.VerticalSymetry);
            TPolygon2D polTotal = mat.Multiply(matSym).Multiply(pol);
            TBoundingBox2D boundingBox = polTotal.GetBoundingBox();
            return boundingBox;
        }

        /// <summary>
        /// The filter runs first so excluded units skip parsing; the transform matches
        /// GetBoundingBox, and the test is the target's bounding box against the placed polygon.
        /// </summary>
        public override Boolean Intersect(TUnit supportUnit, TUnit targetUnit) {
            if (KeepTarget(supportUnit, targetUnit)) {
                TPolygon2D pol = TPolygon2D.ConvertStringToPolygon(Polygon);
                pol = pol.Scale(THelperUnitTemplateData.GetUnitTemplateData(supportUnit).DefaultSize);
                TMatrix2D mat = TMatrix2D.CreateLocalToWorld(supportUnit.Position2D, supportUnit.Orientation2D, supportUnit.Scale);
                TMatrix2D matSym = TMatrix2D.CreateSymetry(supportUnit.HorizontalSymetry, supportUnit.VerticalSymetry);
                TPolygon2D polTotal = mat.Multiply(matSym).Multiply(pol);
                return targetUnit.BoundingBox().Intersect(polTotal);
            } else {
                return false;
            }
        }
    }

    [ODXDoc(Name = "Circle", Tip = "Circle around unit.")]
    public class TSurface_Circle : TSurface {

        /// <summary>
        /// Radius is bounded to 0.1 through 10.0.
        /// </summary>
        [ODXConstraintIsDoubleBorne(Tip = "Circle radius.", Min = 0.1, Max = 10.0)]
        [ODX()]
        public double Radius;

        /// <summary>
        /// Built only from the unit position and Radius, so unlike the polygon it ignores
        /// orientation, scale and symmetry.
        /// </summary>
        public override TBoundingBox2D GetBoundingBox(TUnit supportUnit) {
            TBoundingBox2D res = new TBoundingBox2D(supportUnit.Position2D, Radius);
            return res;
        }

        /// <summary>
        /// Tests the target's bounding box against a circle centred on the supporting unit, after
        /// the friend or enemy filter.
        /// </summary>
        public override Boolean Intersect(TUnit supportUnit, TUnit targetUnit) {
            if (KeepTarget(supportUnit, targetUnit)) {
                return targetUnit.BoundingBox().Intersect(supportUnit.Position2D, Radius);
            } else {
                return false;
            }
        }
    }

    //========================================================================
    // TUnitTypePrice
    //========================================================================
    public class TUnitTypePrice : TSuper {

        /// <summary>
        /// Constraint requires a price above zero.
        /// </summary>
        [ODX()]
        [ODXConstraintIsIntStrictlyPositive(Tip = "Price of unit.")]
        public int Price;

        [ODXConstraintIsUnitType(Tip = "Unit Type.")]
        [ODX()]
        public int UnitType;
    }

    //========================================================================
    // Group of units
    //========================================================================
    public abstract class TAbstractUnitTypeQuantity : TSuper {

        /// <summary>
        /// Kills is kept in 0 through 6; the tip maps the thresholds 0, 1, 3 and 6 to levels 0 to
        /// 3.
        /// </summary>
        [ODX()]
        [ODXConstraintIsIntBorne(Tip = "Unit XP, Number of kills (0=level0, 1=level1, 3=level2, 6=level3)", Min = 0, Max = 6)]
        public int Kills;

        /// <summary>
        /// GetUnitType receives the world because some entries, such as loot, resolve the type from
        /// campaign data rather than a stored field.
        /// </summary>
        public abstract int GetUnitType(TWorld world);
        public abstract int GetQuantity();
    }

    public class TUnitTypeQuantity : TAbstractUnitTypeQuantity {
        [ODXConstraintIsUnitType(Tip = "Unit Type.")]
        [ODX()]
        public int UnitType;
        /// <summary>
        /// Fixed count of 1 through 10 units returned unchanged by GetQuantity.
        /// </summary>
        [ODX()]
        [ODXConstraintIsIntBorne(Min = 1, Max = 10, Tip = "Number of units.")]
        public int Quantity;
        public override int GetUnitType(TWorld world) {
            return UnitType;
        }
        public override int GetQuantity() {
            return Quantity;
        }
    }

    public class TUnitTypeProbability : TSuper {
        [ODX()]
        [ODXConstraintIsUnitType(Tip = "Unit Type.")]
        public int UnitType;
        /// <summary>
        /// Each entry is a percent, 0.01 through 100; the owning list must total 100 within the
        /// tolerance in TUnitTypeRandom.
        /// </summary>
        [ODX()]
        [ODXConstraintIsDoubleBorne(Tip = "Probability percent.", Min = 0.01, Max = 100.00)]
        public double Probability;
    }

    public class TUnitTypeRandom : TAbstractUnitTypeQuantity {
        [ODXConstraintIsListNotEmptyAndConstraintOK(Tip = "Units to create with probability.")]
        [ODX()]
        public TList<TUnitTypeProbability> UnitTypeProbabilityList;

        /// <summary>
        /// Sums all percents and accepts a total within 0.01 of 100; for example 33.33 three times
        /// gives 99.99 and passes, while 33.3 three times gives 99.9 and reports that sum in the
        /// error.
        /// </summary>
        [ODXConstraintMethod()]
        public bool IsConstraintMultiOk(out string error) {
            double sum = 0.00;
            foreach (TUnitTypeProbability item in UnitTypeProbabilityList) {
                sum += item.Probability;
            }
            if ((sum > 100.01) || (sum < 99.99)) {
                error = "Total percent should be 100 but is " + sum;
                return false;
            } else {
                error = null;
                return true;
            }
        }

        /// <summary>
        /// Walks the list with a running total and returns the first entry whose cumulative percent
        /// exceeds the random draw scaled to 0–100; with A at 30 and B at 70, a draw of 45 passes A
        /// (30) and stops at B (100). The final return covers a draw at or above a total slightly
        /// under 100.
        /// </summary>
        private int PickRandom() {
            double n = RandomDoubleBetweenZeroAndOne() * 100.00;
            double percent = 0.00;
            foreach (TUnitTypeProbability proba in UnitTypeProbabilityList) {
                percent += proba.Probability;
                if (percent > n) {
                    return proba.UnitType;
                }
            }
            // On prend le dernier
            return UnitTypeProbabilityList[UnitTypeProbabilityList.Count - 1].UnitType;
        }

        public override int GetUnitType(TWorld world) {
            return PickRandom();
        }
        /// <summary>
        /// One unit per entry; each call to GetUnitType draws again independently.
        /// </summary>
        public override int GetQuantity() {
            return 1;
        }
    }

    public class TLootQuantity : TAbstractUnitTypeQuantity {
        /// <summary>
        /// Static and shared by every loot entry; while TRUE, GetUnitType returns 0 instead of a
        /// campaign loot type.
        /// </summary>
        public static Boolean NO_LOOT = false;
        [ODX()]
        [ODXConstraintIsIntBorne(Min = 1, Max = 5, Tip = "Loot ID.")]
        public int LootID;

        public override int GetUnitType(TWorld world) {
            if (NO_LOOT) {
                return 0;
            } else {
                // Reads the campaign matching the world's IdCampaign; LootID 1 to 4 select Loot1
                // to Loot4, and any other value, including 5, falls to Loot5 through the default
                // branch.
                TConstCampaign constCampaign = TConst.GetSingleton().GetConstCampaign(world.IdCampaign);
                switch (LootID) {
                    case 1: return constCampaign.Loot1;
                    case 2: return constCampaign.Loot2;
                    case 3: return constCampaign.Loot3;
                    case 4: return constCampaign.Loot4;
                    default: return constCampaign.Loot5;
                }
            }
        }

        public override int GetQuantity() {
            return 1;
        }
    }

    //========================================================================
    // TWeapon
    //========================================================================
    public abstract class TWeaponCommon : TWeapon {

        /// <summary>
        /// HitFX and FailFX are carried into copies by both FillCopy and FillByCopyFromSelfCommon,
        /// so any new common field must be added to both.
        /// </summary>
        [ODXConstraintIsFXFinite(Tip = "FX played when target is reached.")]
        [ODX()]
        public int HitFX;
        [ODXConstraintIsFXFinite(Tip = "FX played when target is not reached (failed kick).")]
        [ODX()]
        public int FailFX;

        /// <summary>
        /// Each weapon supplies three builders: the client FX, the server damage step and the
        /// server artifact-use step.
        /// </summary>
        public abstract TCommandAtomic CreateFXCommandOnClient(IRessourceLoader ressourceLoader);
        public abstract TCommand CreateDamageCommandOnServer(TUnit shooterUnit, TUnit targetUnitOrNull, TVector2D targetPosition, int randomIntBetweenZeroAnd99, Boolean insertDelay);
        public abstract TCommand CreateUseArtifactCommandOnServer(TUnit shooterUnit, TUnit targetUnit, TVector2D targetPosition, TArtifact artifact, int randomIntBetweenZeroAnd99);

        /// <summary>
        /// The argument is cast to TWeaponCommon after the base copy; both subclasses pass a fresh
        /// instance of their own type.
        /// </summary>
        protected override void FillCopy(TWeapon weapon) {
            base.FillCopy(weapon);
            (weapon as TWeaponCommon).HitFX = HitFX;
            (weapon as TWeaponCommon).FailFX = FailFX;
        }

        /// <summary>
        /// Bonus-copy counterpart of FillCopy; the base call handles radius scaling and agility,
        /// then the two FX ids are copied.
        /// </summary>
        protected void FillByCopyFromSelfCommon(TWeaponCommon weapon, double radiusMultiplicator, int shooterAgility) {
            base.FillByCopyFromSelf(weapon, radiusMultiplicator, shooterAgility);
            weapon.HitFX = HitFX;
            weapon.FailFX = FailFX;
        }

    }

    [ODXDoc(Name = "Projectile", Tip = "A projectile is created and moves to target unit before damaging it.")]
    public class TWeapon_Projectile : TWeaponCommon {

        /// <summary>
        /// Infinite FX that loops while the projectile travels, unlike the finite hit and fail FX.
        /// </summary>
        [ODXConstraintIsFXInfinite(Tip = "FX played during projectile movement.")]
        [ODX()]
        public int MoveFX;
        [ODX()]
        [ODXConstraintIsDoubleBorne(Min = 0.1, Max = 1000.0, Tip = "Projectile speed.")]
        public double ProjectileSpeed;
        [ODXConstraintIsBoolean(Tip = "Projectile graphically follows target unit even if it is moving.")]
        [ODX()]
        public bool IsGuidedProjectile;
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Projectile starting relative position.")]
        [ODX()]
        public TRelativePosition StartingRelativePosition;

        /// <summary>
        /// Passes the hit FX's maximum duration along with the FX ids, speed, guidance, agility
        /// value, start offset and impact location to the client projectile command.
        /// </summary>
        public override TCommandAtomic CreateFXCommandOnClient(IRessourceLoader ressourceLoader) {
            var FXHit = ressourceLoader.GetFX(HitFX);
            var FXFail = ressourceLoader.GetFX(FailFX);
            return new TCommandCreateProjectile(MoveFX, HitFX, FailFX, FXHit.GetScheduleData().MaxDuration, ProjectileSpeed, IsGuidedProjectile, ShooterAgilityPlusOneOrZero, StartingRelativePosition, ImpactLocation);
        }

        /// <summary>
        /// Wait time is the 2D distance from shooter to target position divided by ProjectileSpeed,
        /// never negative; 300 units at speed 150 gives a 2 second wait.
        /// </summary>
        private TCommandSequence CreateDelayCommand(TUnit shooterUnit, TVector2D targetPosition) {
            // On attend que le projectile soit en vol
            TCommandSequence resDelay = new TCommandSequence();
            resDelay.List = new TList<TCommand>();
            TCommandWait commandWaitForMissile = new TCommandWait();
            double waitForMissile = Math.Max(0.0, THelperGeom.Distance2D(targetPosition, shooterUnit.Position2D) / ProjectileSpeed);
            commandWaitForMissile.NbSeconds = waitForMissile;
            resDelay.List.Add(commandWaitForMissile);
            return resDelay;
        }

        /// <summary>
        /// Result order is the optional flight wait then the damage step; healing weapons send
        /// negative damage, and zero damage adds nothing, so the sequence can hold only the wait or
        /// be empty.
        /// </summary>
        public override TCommand CreateDamageCommandOnServer(TUnit shooterUnit, TUnit targetUnitOrNull, TVector2D targetPosition, int randomIntBetweenZeroAnd99, Boolean insertDelay) {
            TCommandSequence res;
            // On attend que le projectile soit en vol
            if (insertDelay) {
                res = this.CreateDelayCommand(shooterUnit, targetPosition);
            } else {
                // On ne met pas de tempo qd destination = source
                res = new TCommandSequence();
                res.List = new TList<TCommand>();
            }
            // On fait egalement du splash ici
            double damage = Damage;
            if (IsHealingWeapon) {
                damage = -damage;
            }
            if (damage != 0.00) {
                TCommandDamage commandDamage = new TCommandDamage(this, shooterUnit, targetUnitOrNull, targetPosition, damage, DamagePercentRandom, PercentCritical, Splash, randomIntBetweenZeroAnd99);
                res.List.Add(commandDamage);
            }
            return res;
        }
        /// <summary>
        /// Always waits for flight regardless of distance; the destroy step is inserted at index 0
        /// so the artifact is removed before the wait, and the use step goes last.
        /// </summary>
        public override TCommand CreateUseArtifactCommandOnServer(TUnit shooterUnit, TUnit targetUnit, TVector2D targetPosition, TArtifact artifact, int randomIntBetweenZeroAnd99) {
            TCommandSequence res = CreateDelayCommand(shooterUnit, targetPosition);
            if (artifact.IsDestroyedWhenUsed()) {
                TCommandDestroyArtifact commandDestroy = new TCommandDestroyArtifact(shooterUnit, artifact);
                res.List.Insert(0, commandDestroy);
            }
            TCommandUseArtifact commandUse = new TCommandUseArtifact(randomIntBetweenZeroAnd99);
            commandUse.UnitId = shooterUnit.Id;
            // The target unit is optional; without one only TargetPosition identifies where the
            // artifact is used.
            if (targetUnit != null) {
                commandUse.TargetUnitId = targetUnit.Id;
            }
            commandUse.TargetPosition = targetPosition;
            commandUse.IdArtifact = artifact.Id;
            res.List.Add(commandUse);
            return res;
        }

        /// <summary>
        /// Range is Damage scaled by 100 minus or plus DamagePercentRandom percent, times the
        /// multiplier; Damage 50, random 20 and multiplier 1 give 40 to 60.
        /// </summary>
        public override TDynamicInfoItem GetDynamicInfo(double damageMultiplicator) {
            return new TDynamicInfoItemMinMax(Math.Round(this.Damage * (100.00 - DamagePercentRandom) * 0.01 * damageMultiplicator), Math.Round(this.Damage * (100.00 + DamagePercentRandom) * 0.01 * damageMultiplicator));
        }

        /// <summary>
        /// Any positive mana cost classes the weapon as attack magic for XP, otherwise as
        /// projectile.
        /// </summary>
        public override TWeaponXPCategory CalculateDefaultXPCategory() {
            if (ManaCost > 0) {
                return new TWeaponXPCategoryAttackMagic();
            } else {
                return new TWeaponXPCategoryProjectile();
            }
        }

        /// <summary>
        /// Common fields come from FillCopy, then the four projectile-only fields are set by hand.
        /// </summary>
        public override TWeapon Copy() {
            TWeapon_Projectile weapon = new TWeapon_Projectile();
            this.FillCopy(weapon);
            weapon.MoveFX = this.MoveFX;
            weapon.ProjectileSpeed = this.ProjectileSpeed;
            weapon.IsGuidedProjectile = this.IsGuidedProjectile;
            weapon.StartingRelativePosition = this.StartingRelativePosition;
            return weapon;
        }

        /// <summary>
        /// New damage is (Damage + damageBonus) × damageMultiplicatorWeaponXP, so 10 with bonus 2
        /// and multiplier 1.5 gives 18; the critical bonus is added, not multiplied.
        /// </summary>
        public override TWeapon CopyAndAddBonus(double radiusMultiplicator, double damageBonus, double damageMultiplicatorWeaponXP, double percentCriticalBonus, int shooterAgility) {
            TWeapon_Projectile weapon = new TWeapon_Projectile();
            this.FillByCopyFromSelfCommon(weapon, radiusMultiplicator, shooterAgility);
            weapon.MoveFX = this.MoveFX;
            weapon.ProjectileSpeed = this.ProjectileSpeed;
            weapon.IsGuidedProjectile = this.IsGuidedProjectile;
            weapon.Damage = (Damage + damageBonus) * damageMultiplicatorWeaponXP;
            weapon.DamagePercentRandom = this.DamagePercentRandom;
            weapon.PercentCritical = PercentCritical + percentCriticalBonus;
            weapon.StartingRelativePosition = this.StartingRelativePosition;
            return weapon;
        }

        /// <summary>
        /// When a CharmType is set, its doc is stacked under the weapon doc in a vertical grid.
        /// </summary>
        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, bool isSmall, int echelon) {
            // WEAPON
            TInterfaceBuilder res = FillDoc(Damage, DamagePercentRandom, getI18NValue, isSmall, echelon);
            if (CharmType != null) {
                // CharmType
                return TInterfaceBuilderGrid.EncapsulateInAGridVertical(res, CharmType.GetDoc(getI18NValue));
            } else {
                return res;
            }
        }

    }

    [ODXDoc(Name = "Melee", Tip = "Damage is immediatly done.")]
    public class TWeapon_Melee : TWeaponCommon {

        /// <summary>
        /// Both FX are loaded and handed to a fork command that plays the hit or the fail FX on the
        /// target at ImpactLocation.
        /// </summary>
        public override TCommandAtomic CreateFXCommandOnClient(IRessourceLoader ressourceLoader) {
            var FXHit = ressourceLoader.GetFX(HitFX);
            var FXFail = ressourceLoader.GetFX(FailFX);
            return new TCommandForkFXOnTarget(FXHit, FXFail, ImpactLocation);
        }

        /// <summary>
        /// Ignores insertDelay; returns one damage command, negated for healing weapons, or a
        /// do-nothing command when damage is zero.
        /// </summary>
        public override TCommand CreateDamageCommandOnServer(TUnit shooterUnit, TUnit targetUnitOrNull, TVector2D targetPosition, int randomIntBetweenZeroAnd99, Boolean insertDelay) {
            // L'effet est immédiat
            double damage = Damage;
            if (IsHealingWeapon) {
                damage = -damage;
            }
            if (damage != 0.00) {
                return new TCommandDamage(this, shooterUnit, targetUnitOrNull, targetPosition, damage, DamagePercentRandom, PercentCritical, Splash, randomIntBetweenZeroAnd99);
            } else {
                return new TCommandDoNothing();
            }
        }
        /// <summary>
        /// No flight wait here: the artifact is destroyed first when it is consumed on use, then
        /// the use step follows immediately.
        /// </summary>
        public override TCommand CreateUseArtifactCommandOnServer(TUnit shooterUnit, TUnit targetUnit, TVector2D targetPosition, TArtifact artifact, int randomIntBetweenZeroAnd99) {
            TCommandSequence res = new TCommandSequence();
            res.List = new TList<TCommand>();

            if (artifact.IsDestroyedWhenUsed()) {
                TCommandDestroyArtifact commandDestroy = new TCommandDestroyArtifact(shooterUnit, artifact);
                res.List.Add(commandDestroy);
            }

            TCommandUseArtifact commandUse = new TCommandUseArtifact(randomIntBetweenZeroAnd99);
            commandUse.UnitId = shooterUnit.Id;
            if (targetUnit != null) {
                commandUse.TargetUnitId = targetUnit.Id;
            }
            commandUse.TargetPosition = targetPosition;
            commandUse.IdArtifact = artifact.Id;
            res.List.Add(commandUse);
            return res;
        }

        public override TDynamicInfoItem GetDynamicInfo(double damageMultiplicator) {
            return new TDynamicInfoItemMinMax(Math.Round(this.Damage * (100.00 - DamagePercentRandom) * 0.01 * damageMultiplicator), Math.Round(this.Damage * (100.00 + DamagePercentRandom) * 0.01 * damageMultiplicator));
        }

        /// <summary>
        /// Positive mana cost counts as attack magic, otherwise as melee.
        /// </summary>
        public override TWeaponXPCategory CalculateDefaultXPCategory() {
            if (ManaCost > 0) {
                return new TWeaponXPCategoryAttackMagic();
            } else {
                return new TWeaponXPCategoryMelee();
            }
        }

        /// <summary>
        /// Melee adds no fields of its own, so the common copy is complete.
        /// </summary>
        public override TWeapon Copy() {
            TWeapon_Melee weapon = new TWeapon_Melee();
            this.FillCopy(weapon);
            return weapon;
        }

        /// <summary>
        /// Same damage and critical formulas as the projectile bonus copy.
        /// </summary>
        public override TWeapon CopyAndAddBonus(double radiusMultiplicator, double damageBonus, double damageMultiplicatorWeaponXP, double percentCriticalBonus, int shooterAgility) {
            TWeapon_Melee weapon = new TWeapon_Melee();
            FillByCopyFromSelfCommon(weapon, radiusMultiplicator, shooterAgility);
            weapon.Damage = (Damage + damageBonus) * damageMultiplicatorWeaponXP;
            weapon.DamagePercentRandom = this.DamagePercentRandom;
            weapon.PercentCritical = PercentCritical + percentCriticalBonus;
            return weapon;
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, bool isSmall, int echelon) {
            TInterfaceBuilder res = FillDoc(Damage, DamagePercentRandom, getI18NValue, isSmall, echelon);
            if (CharmType != null) {
                return TInterfaceBuilderGrid.EncapsulateInAGridVertical(res, CharmType.GetDoc(getI18NValue));
            } else {
                return res;
            }
        }
    }

    //========================================================================
    // TWeaponGraphicCategory
    //========================================================================
    [ODXDoc(Name = "Sword FX", Tip = "Avatar Sword FX is used when this weapon is used.")]
    public class TWeaponGraphicCategorySword : TWeaponGraphicCategory {
        /// <summary>
        /// Each graphic category returns one fixed enum value that selects the avatar FX set.
        /// </summary>
        public override EWeaponGraphicCategory Category {
            get {
                return EWeaponGraphicCategory.Sword;
            }
        }
    }

    [ODXDoc(Name = "Axe FX", Tip = "Avatar Axe FX is used when this weapon is used.")]
    public class TWeaponGraphicCategoryAxe : TWeaponGraphicCategory {
        public override EWeaponGraphicCategory Category {
            get {
                return EWeaponGraphicCategory.Axe;
            }
        }
    }

    [ODXDoc(Name = "Bow FX", Tip = "Avatar Bow FX is used when this weapon is used.")]
    public class TWeaponGraphicCategoryBow : TWeaponGraphicCategory {
        public override EWeaponGraphicCategory Category {
            get {
                return EWeaponGraphicCategory.Bow;
            }
        }
    }

    [ODXDoc(Name = "Magic FX", Tip = "Avatar Magic FX is used when this weapon is used.")]
    public class TWeaponGraphicCategoryMagic : TWeaponGraphicCategory {
        public override EWeaponGraphicCategory Category {
            get {
                return EWeaponGraphicCategory.Magic;
            }
        }
    }

    //========================================================================
    // TWeaponImpactLocation
    //========================================================================
    [ODXDoc(Name = "Trajectory Intersection", Tip = "Where trajectory intersects unit border.")]
    public class TWeaponImpactLocationTrajectoryIntersection : TWeaponImpactLocation {

        /// <summary>
        /// Delegates to THelperImpact for the point where the line from the shooter meets the
        /// target's border.
        /// </summary>
        public override TVector2D GetImpactLocation(TVector2D shooterPosition, TUnit targetUnit) {
            return THelperImpact.GetImpactPoint(shooterPosition, targetUnit);
        }
    }

    [ODXDoc(Name = "Center of target", Tip = "At the center of target unit.")]
    public class TWeaponImpactLocationCenterOfTarget : TWeaponImpactLocation {

        /// <summary>
        /// Ignores the shooter position and always uses the target's centre.
        /// </summary>
        public override TVector2D GetImpactLocation(TVector2D shooterPosition, TUnit targetUnit) {
            return targetUnit.Position2D;
        }
    }

    //========================================================================
    // TWeaponXPCategory
    //========================================================================
    [ODXDoc(Name = "Melee", Tip = "XP increased for Melee combat.")]
    public class TWeaponXPCategoryMelee : TWeaponXPCategory {

        /// <summary>
        /// Adds one to the melee XP counter; GetXP reads back that same counter.
        /// </summary>
        public override void IncXP(TCaracteristics caracteristics) {
            caracteristics.XPMelee++;
        }

        public override int GetXP(TCaracteristics caracteristics) {
            return caracteristics.XPMelee;
        }

        public override int Icon() {
            return TConst.GetSingleton().Image.Unit.IconMelee;
        }

        public override TDynamicInfoKey DynamicInfoKey() {
            return TDynamicInfoKeyConst.DamageMelee;
        }

        public override string Text() {
            return "Melee Combat";
        }

        /// <summary>
        /// Melee counts as brute force and neither magic, projectile nor attack magic, as the flags
        /// below show.
        /// </summary>
        public override bool IsMagic {
            get { return false; }
        }

        public override bool IsBruteForce {
            get { return true; }
        }

        /// <summary>
        /// Key string under which the melee weapon level is reported as a stat.
        /// </summary>
        public override string KongregateStatKey() {
            return "melee weapons level";
        }

        public override bool IsMelee {
            get { return true; }
        }

        public override bool IsProjectile {
            get { return false; }
        }

        public override bool IsAttackMagic {
            get { return false; }
        }
    }
}
