/*
 * Abstract base for mover unit types that are built from template data. It stores a kill count in
 * the Level property, and GetLevel turns that count into levels 0 to 3. The level then sets the
 * agility bonus, the multiplier on damage received, the XP given and the level icon.
 * ApplyDamageFrom scales incoming damage by the attacker's charm bonus. It then rolls a dodge by
 * comparing agilities, reduces the damage with charm-adjusted armor, scales it by the target's
 * level and hands the result to the base. On the master, creating or loading a unit starts
 * periodic life and mana recovery whenever the template's rate is positive. Life recovery is gated
 * by the subclass's DoLifeRecovery. Skills are read straight from the template's SkillList.
 */
using System;
using Common;
using Common.Base;
using Common.CommandBase;
using Common.CommandIA;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.Protocol;
using Common.Unit;
using Common.World;
using Message;
using Message.Helper;
using Message.Interface;
using Message.Ressource;
using Message.Unit;
using UnitTemplate;
using UnitTemplate.CommandScript;
using UnitTemplate.Common;
using UnitTemplate.StateType;
using UnitTemplate.UnitType;

namespace UnitTemplate.UnitType
{
   public abstract class TUnitTemplateMoverBase<T> : TGenericUnitTypeFromTemplateWithPV<T> where T : TUnitTemplateDataMoverBase
   {
      /// <summary>
      /// Called at regular interval, to regive life to the unit (or not)
      /// </summary>
      /// <param name="unit">the unit to recover</param>
      protected abstract bool DoLifeRecovery(TUnit unit);

      /// <summary>
      /// Fetched by the fixed indices 2, 3 and 4. Init registers Level, DateEndRoot and DateEndMez
      /// in that same order, so these indices need checking if those calls move.
      /// </summary>
      public TPropertyTypeInt PropertyTypeLevel { get { return GetPropertyInt(2); } }
      public TPropertyTypeDouble PropertyTypeDateEndRoot { get { return GetPropertyDouble(3); } }
      public TPropertyTypeDouble PropertyTypeDateEndMez { get { return GetPropertyDouble(4); } }


      public TUnitTemplateMoverBase()
         : base()
      {
      }



      public TUnitTemplateMoverBase(TUnitTemplateDataMoverBase data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
         : base(data, dicoFXToTimeInterval)
      {
      }



      public override bool IsActive()
      {return true;
      }



      public override Boolean AllowLongPathfinding()
      {
         return true;
      }



      public override void Init(IRessourceLoader ressourceLoader)
      {
         base.Init(ressourceLoader);
         this.IsOnMinimap = true;

         //props
         this.AddOrReUsePropertyInt(TODX.GetSingleton(), "/CommonProperty/Level", true, "Kills (0-6: 0=level0, 1=level1, 3=level2, 6=level3 )");
         var tp = this.AddOrReUsePropertyDouble(TODX.GetSingleton(), "/CommonProperty/DateEndRoot", false, "DateEndRoot");
         // Changing the root end date triggers LaunchRootFX_IFN through this callback.
         tp.OnPropertyChanged = this.LaunchRootFX_IFN;
         this.AddOrReUsePropertyDouble(TODX.GetSingleton(), "/CommonProperty/DateEndMez", false, "DateEndMez");

         //cache charm
         if (UnitTemplateData.SkillList != null)
         {
            int i = 0;
            var explorer = new TODXExplorer();
            foreach (var objTemp in explorer.DeepExplore(UnitTemplateData))
            {
               if (objTemp is TCharmType)
               {
                  var charmType = objTemp as TCharmType;
                  TODX.GetSingleton().ODXDatabase.AddObject(this.UnitTemplateData.RootDatabaseName + "/Charm" + i, charmType);
                  ++i;
               }
            }
         }
      }



      public override Boolean CheckAndCorrectBeforeSaveInEditor(TUnit unit, out string error)
      {
         if (base.CheckAndCorrectBeforeSaveInEditor(unit, out  error))
         {
            // The range is checked only when the base check passes; 6 is the kill count at which
            // GetLevel reaches level 3.
            int kills = (unit.FindProperty(this.PropertyTypeLevel) as TPropertyInt).IntValue;
            if (kills < 0 || kills > 6)
            {
               error = "Kills must be between 0 and 6.";
               return false;
            }
            return true;
         }
         return false;
      }



      public override bool HasGroundCollision()
      {
         return true;
      }



      public override TPolygon2D RetrieveGroundCollision(TUnit unitNotToUseExceptForPolygon, out bool isGroundBlockedForLightUnit, out bool isStaticGroundOccupation)
      {
         isStaticGroundOccupation = false;
         //square of half side == Radius
         double h = this.RetrieveRadius();
         TPolygon2D ret = new TPolygon2D();
         ret.AddPoint(new TVector2D(-h, -h));
         ret.AddPoint(new TVector2D(-h, h));
         ret.AddPoint(new TVector2D(h, h));
         ret.AddPoint(new TVector2D(h, -h));
         //done
         ret.SetOpen(false);
         isGroundBlockedForLightUnit = true;
         return ret;
      }



      protected override void AfterCreateUnitOnMaster(TUnit unit)
      {
         base.AfterCreateUnitOnMaster(unit);
         // Creating and loading a unit both start the same commands, because loaded units need
         // their recovery restarted too. A rate of zero or below starts nothing.
         if (UnitTemplateData.LifePointRecoveryPercentPerMinute > 0)
         {
            unit.LaunchCommand(new TCommandPeriodicLifeRecovery(UnitTemplateData.LifePointRecoveryPercentPerMinute, this.DoLifeRecovery));
         }
         if (UnitTemplateData.ManaPointRecoveryPercentPerMinute > 0)
         {
            // Mana recovery gets null instead of a state gate, unlike life recovery.
            unit.LaunchCommand(new TCommandPeriodicManaRecovery(UnitTemplateData.ManaPointRecoveryPercentPerMinute, null));
         }
      }



      protected override void AfterLoadUnitOnMaster(TUnit unit)
      {
         base.AfterLoadUnitOnMaster(unit);
         if (UnitTemplateData.LifePointRecoveryPercentPerMinute > 0)
         {
            unit.LaunchCommand(new TCommandPeriodicLifeRecovery(UnitTemplateData.LifePointRecoveryPercentPerMinute, this.DoLifeRecovery));
         }
         if (UnitTemplateData.ManaPointRecoveryPercentPerMinute > 0)
         {
            unit.LaunchCommand(new TCommandPeriodicManaRecovery(UnitTemplateData.ManaPointRecoveryPercentPerMinute, null));
         }
      }



      protected override void AfterLoadUnitOnSlave(TUnit unit)
      {
         base.AfterLoadUnitOnSlave(unit);
      }



      protected override void OnKillUnitOnMaster(TUnit unit)
      {
         base.OnKillUnitOnMaster(unit);
      }



      protected override void OnKillUnitOnSlave(TUnit unit)
      {
         base.OnKillUnitOnSlave(unit);
      }



      public override void OnPeopleChange(TUnit unit, TPeople oldPeople, TPeople newPeople)
      {
         base.OnPeopleChange(unit, oldPeople, newPeople);
      }



      public override TAbstractTypeControler ScriptingCommandList()
      {
         // Registers the commands that scripts may use on this type, under the "Orders" category.
         var typeControler = new TTypeControler<TCommand>();

         typeControler.AddType("Orders", typeof(TCommandPatrol));
         typeControler.AddType("Orders", typeof(TCommandGiveOrderToUniqueUnit));
         return typeControler;
      }



      /* virtual */
      public override int RetrieveOnNewOrderFXFeedbackCommand_OrZero()
      {
         return UnitTemplateData.OrderFeedbackFX;
      }



      public override int RetrieveAgilityOrMinusOne(TUnit unitOrNull)
      {
         // Agility is the template value plus a campaign tuning bonus for levels 1 to 3; level 0
         // adds nothing. For example, a template agility of 10 and a level 2 bonus of 3 give 13,
         // before charms.
         int bonusAgility = 0;
         int nbKillBeforeNextLevel;
         int nbKillDoneForNextLevel;
         if (unitOrNull != null)
         {
            var unitLevel = this.GetLevel(unitOrNull, out nbKillBeforeNextLevel, out nbKillDoneForNextLevel);
            switch (unitLevel)
            {
               case 1:
                  bonusAgility = TConst.GetSingleton().GetConstCampaign(unitOrNull.World.IdCampaign).Tuning.AgilityBonus.Level1;
                  break;
               case 2:
                  bonusAgility = TConst.GetSingleton().GetConstCampaign(unitOrNull.World.IdCampaign).Tuning.AgilityBonus.Level2;
                  break;
               case 3:
                  bonusAgility = TConst.GetSingleton().GetConstCampaign(unitOrNull.World.IdCampaign).Tuning.AgilityBonus.Level3;
                  break;
               default:
                  bonusAgility = 0;
                  break;
            }
         }

         //charm
         if (unitOrNull != null)
         {
            // The weapon XP category is taken only when the unit type implements IGetWeapon, and
            // it is passed so that the dexterity bonus can depend on it.
            TWeaponXPCategory weaponXPCategory = null;
            if (unitOrNull.UnitType is IGetWeapon)
            {
               TWeapon weapon = (unitOrNull.UnitType as IGetWeapon).GetWeapon(unitOrNull);
               weaponXPCategory = weapon.XPCategory;
            }
            return UnitTemplate.Common.TCharmTypeDexterityBonus.ApplyCharmDexterityBonus(this.UnitTemplateData.Agility + bonusAgility, unitOrNull, weaponXPCategory);
         }
         else
         {
            // Without a unit there is no level or charm, so the bonus stays 0 and the raw template
            // agility is returned.
            return this.UnitTemplateData.Agility + bonusAgility;
         }
      }



      protected void AddDynamicInfoForLevel_IFN(TUnit unitOrNull, TDynamicInfo dynamicInfo)
      {
         if (unitOrNull != null)
         {
            int nbKillBeforeNextLevel;
            int nbKillDoneForNextLevel;
            // Levels 1 and 2 show progress as done out of done plus remaining. For example, 4
            // kills is level 2 with 1 done and 2 remaining, so 1 of 3. Level 3 shows no progress,
            // and level 0 shows a transparent icon with 0 of 1.
            var unitLevel = this.GetLevel(unitOrNull, out nbKillBeforeNextLevel, out nbKillDoneForNextLevel);
            switch (unitLevel)
            {
               case 1:
                  dynamicInfo.AddItem(TConst.GetSingleton().Image.Unit.Level1, new TDynamicInfoItemProportion(nbKillDoneForNextLevel, nbKillDoneForNextLevel + nbKillBeforeNextLevel));
                  break;
               case 2:
                  dynamicInfo.AddItem(TConst.GetSingleton().Image.Unit.Level2, new TDynamicInfoItemProportion(nbKillDoneForNextLevel, nbKillDoneForNextLevel + nbKillBeforeNextLevel));
                  break;
               case 3:
                  dynamicInfo.AddItem(TConst.GetSingleton().Image.Unit.Level3, new TDynamicInfoEmpty());
                  break;
               default:
                  dynamicInfo.AddItem(TImageConst.Transparent, new TDynamicInfoItemProportion(nbKillDoneForNextLevel, nbKillDoneForNextLevel + nbKillBeforeNextLevel));
                  break;
            }
         }
      }



      /* virtual */
      public override TDynamicInfo GetDynamicInfo(TUnit unitOrNull)
      {
         TDynamicInfo dynamicInfoInit = base.GetDynamicInfo(unitOrNull);
         // Starts from the template armor; it is replaced by the charm-adjusted armor only when a
         // unit is given.
         TArmor overridedArmor = this.UnitTemplateData.Armor;

         if (unitOrNull != null)
         {
            TWeaponXPCategory weaponXPCategoryOrNull = null;
            if (unitOrNull.UnitType is IGetWeapon)
            {
               TWeapon weapon = (unitOrNull.UnitType as IGetWeapon).GetWeapon(unitOrNull);
               weaponXPCategoryOrNull = weapon.XPCategory;
            }

            var agility = new TDynamicInfoItemValue(this.RetrieveAgilityOrMinusOne(unitOrNull));
            dynamicInfoInit.AddItem(TDynamicInfoKeyConst.Agility, agility);
            overridedArmor = TCharmTypeArmor.ApplyCharmArmor(overridedArmor, unitOrNull, weaponXPCategoryOrNull);
         }
         else
         {
            var agility = new TDynamicInfoItemValue(this.RetrieveAgilityOrMinusOne(unitOrNull));
            dynamicInfoInit.AddItem(TDynamicInfoKeyConst.Agility, agility);
         }

         //add armor
         if (overridedArmor != null)
         {
            // The armor rows come from the synthetic armor, the same form that ApplyDamageFrom
            // uses to reduce damage.
            THelperArmor.FillDynamicInfo(overridedArmor.CreateArmorSynthetic(), dynamicInfoInit);
         }

         return dynamicInfoInit;
      }



      /* virtual */
      public override bool IsDamageDone(TUnit shooterOrNull, int shooterAgilityOrMinusOne, TUnit target, int randomIntBetweenZeroAnd99, ILog loggerOrNull)
      {
         // When a shooter unit is present, its agility is recomputed from its own type, and that
         // value replaces the one passed in.
         if (shooterOrNull != null)
         {
            shooterAgilityOrMinusOne = shooterOrNull.UnitType.RetrieveAgilityOrMinusOne(shooterOrNull);
         }

         // The overload compares the shooter's agility with the target's and uses the roll from 0
         // to 99 to decide whether the damage lands.
         return IsDamageDone(shooterAgilityOrMinusOne, randomIntBetweenZeroAnd99, this.RetrieveAgilityOrMinusOne(target), loggerOrNull);
      }



      protected int GetLevel(TUnit unit, out int nbKillBeforeNextLevel, out int nbKillDoneForNextLevel)
      {
         // Thresholds: 0 kills is level 0, 1 or 2 kills is level 1, 3 to 5 kills is level 2, and 6
         // or more is level 3. Negative counts fall through to level 0. For example, 2 kills gives
         // level 1 with 1 done and 1 remaining.
         int killByUnit = (unit.FindProperty(this.PropertyTypeLevel) as TPropertyInt).IntValue;
         if (killByUnit >= 6)
         {
            nbKillBeforeNextLevel = 0;
            nbKillDoneForNextLevel = 0;
            return 3;
         }
         else if (killByUnit >= 3)
         {
            nbKillBeforeNextLevel = 6 - killByUnit;
            nbKillDoneForNextLevel = killByUnit - 3;
            return 2;
         }
         else if (killByUnit >= 1)
         {
            nbKillBeforeNextLevel = 3 - killByUnit;
            nbKillDoneForNextLevel = killByUnit - 1;
            return 1;
         }
         else
         {
            nbKillBeforeNextLevel = 1;
            nbKillDoneForNextLevel = 0;
            return 0;
         }
      }



      /* virtual */
      protected virtual TWeaponXPCategory GetWeaponXPCategoryOrNull(TUnit unit)
      {
         // Returns null here; ApplyDamageFrom passes this method's result as the category for the
         // target's charm armor, so a subclass can return its own.
         return null;
      }



      /* virtual */
      public override void ApplyDamageFrom(
         TUnit targetUnit,
         int damage,
         bool isCritical,
         TUnit shooterUnitOrNull,
         TWeapon weaponOrNull,
         TPeople shooterPeopleOrNull,
         int randomIntBetweenZeroAnd99,
         bool canBeAvoidedWithAgility,
         out int damageDone)
      {
         //test if unit is dodging the damage (see global::Common.Unit.TUnitType)
         int shooterAgilityMinusOne = -1;
         if (weaponOrNull != null)
         {
            // The weapon stores shooter agility plus one, so a stored 0 becomes -1, the "no
            // agility" value; without a weapon it also stays -1.
            shooterAgilityMinusOne = weaponOrNull.ShooterAgilityPlusOneOrZero - 1;
         }
         //damage bonus when attacker has the charm
         if (shooterUnitOrNull != null && weaponOrNull != null)
         {
            // The charm multiplier is truncated by the int cast: 10 times 1.25 gives 12.5, which
            // becomes 12.
            damage = (int)(damage * UnitTemplate.Common.TCharmTypeDamageBonus.GetCharmDamageBonusMultiplicator(shooterUnitOrNull, weaponOrNull.XPCategory));
         }
         int damageAfterArmor;
         // Negative damage, or damage that cannot be dodged, skips the dodge roll, because the
         // short-circuit never calls IsDamageDone. A dodged hit becomes 0 before the level
         // multiplier.
         if (damage < 0 || !canBeAvoidedWithAgility ||
             this.IsDamageDone(shooterUnitOrNull, shooterAgilityMinusOne, targetUnit, randomIntBetweenZeroAnd99, targetUnit.World))
         {
            //damage not avoided
            TArmor overridedArmor = UnitTemplate.Common.TCharmTypeArmor.ApplyCharmArmor(this.UnitTemplateData.Armor, targetUnit, this.GetWeaponXPCategoryOrNull(targetUnit));
            if (overridedArmor != null)
            {
               var armorSynthetic = overridedArmor.CreateArmorSynthetic();
               damageAfterArmor = armorSynthetic.ReduceDamage(damage, weaponOrNull);
               targetUnit.World.Log(0, () => "Damage after armor is " + damageAfterArmor + ", armor is " + armorSynthetic.GetDebugString());
            }
            else
            {
               damageAfterArmor = damage;
            }
         }
         else
         {
            damageAfterArmor = 0;
         }
         //apply damage bonus
         int nbKillBeforeNextLevel;
         int nbKillDoneForNextLevel;
         // Level scaling works on damage after armor. Level 0 has no case and keeps the damage
         // unchanged. Math.Round rounds ties to even, so 12.5 becomes 12 and 13.5 becomes 14.
         int level = this.GetLevel(targetUnit, out nbKillBeforeNextLevel, out nbKillDoneForNextLevel);
         int damageAfterLevel = damageAfterArmor;
         switch (level)
         {
            case 1:
               damageAfterLevel = (int)Math.Round(damageAfterArmor * targetUnit.World.Tuning.DamageReceivedMultiplicator.Level1);
               targetUnit.World.Log(0, () => "Damage after level " + level + " is " + damageAfterLevel);
               break;
            case 2:
               damageAfterLevel = (int)Math.Round(damageAfterArmor * targetUnit.World.Tuning.DamageReceivedMultiplicator.Level2);
               targetUnit.World.Log(0, () => "Damage after level " + level + " is " + damageAfterLevel);
               break;
            case 3:
               damageAfterLevel = (int)Math.Round(damageAfterArmor * targetUnit.World.Tuning.DamageReceivedMultiplicator.Level3);
               targetUnit.World.Log(0, () => "Damage after level " + level + " is " + damageAfterLevel);
               break;
         }
         //do damage like super class would
         base.ApplyDamageFrom(targetUnit, damageAfterLevel, isCritical, shooterUnitOrNull, weaponOrNull, shooterPeopleOrNull, randomIntBetweenZeroAnd99, canBeAvoidedWithAgility, out damageDone);
      }



      /* virtual */
      public override int RetrieveXP(TUnit unit)
      {
         if (unit != null)
         {
            int nbKillBeforeNextLevel;
            int nbKillDoneForNextLevel;
            var unitLevel = this.GetLevel(unit, out nbKillBeforeNextLevel, out nbKillDoneForNextLevel);
            // The XP given is the template XP scaled by the unit's level multiplier and rounded;
            // for example, 100 XP with a multiplier of 1.5 gives 150. A null unit, or a unit at
            // level 0, gives the raw template value.
            int xpToReturn = this.UnitTemplateData.XP;
            switch (unitLevel)
            {
               case 1:
                  xpToReturn = (int)Math.Round(xpToReturn * unit.World.Tuning.XPGivenMultiplicator.Level1);
                  break;
               case 2:
                  xpToReturn = (int)Math.Round(xpToReturn * unit.World.Tuning.XPGivenMultiplicator.Level2);
                  break;
               case 3:
                  xpToReturn = (int)Math.Round(xpToReturn * unit.World.Tuning.XPGivenMultiplicator.Level3);
                  break;
            }
            return xpToReturn;
         }
         return this.UnitTemplateData.XP;
      }



      /* virtual */
      public override TList<TSkill> SkillListOrNull(TUnit unit, bool includeLevel0)
      {
         // Returns the template's list whatever the unit and includeLevel0 are, so every unit of
         // this type shares the same skills.
         return this.UnitTemplateData.SkillList;
      }



      /* virtual */
      public override TSkill FindSkillOrNull(TUnit unit, int skillIndex)
      {
         // Any index outside the list, or a missing list, yields null instead of throwing.
         if (this.UnitTemplateData.SkillList != null && skillIndex >= 0 && skillIndex < this.UnitTemplateData.SkillList.Count)
         {
            return this.UnitTemplateData.SkillList[skillIndex];
         }
         return null;
      }



      /* virtual */
      public override Int32 FindIndexOfSkill(TUnit unit, TSkill skill)
      {
         int index = this.UnitTemplateData.SkillList.IndexOf(skill);
         return index;
      }
   }
}
