/*
 * Defines a flying unit type whose kill count (0–6, stored in a per-unit int property) maps to a
 * level from 0 to 3. The level raises agility, scales damage received and scales XP given. Init
 * registers the unit's properties and builds five states, and TBrainFlyer chooses among those
 * states on each think from the puppet trajectory, mesmerize status and first order. Incoming
 * damage in ApplyDamageFrom passes through a charm damage bonus, an optional agility dodge roll,
 * charm-adjusted armor and then the level multiplier before reaching the base class. The property
 * getters look properties up by fixed index.
 */
using System;
using Common;
using Common.Geom;
using Common.Generic;
using Common.Interface;
using Common.CommandBase;
using Common.CommandIA;
using Common.World;
using Common.Unit;
using Common.ODX;
using Common.Helper;
using Message.Unit;
using Message.Ressource;
using Message.Interface;
using Message.Helper;
using UnitTemplate.Common;

namespace UnitTemplate.UnitType
{
	///<summary>
	///A flying unit.
	///</summary>
    public class TUnitTemplateFlyer : TGenericUnitTypeFromTemplateWithPV<TUnitTemplateDataFlyer>
    {
        /// <summary>
        /// Assigned only in Init, so they are null until Init has run; the brain reads them through
        /// the public getters below.
        /// </summary>
        private TStateType m_StateDoNothing;
        private TStateType m_StateFly;
        private TStateType m_StatePuppet;
        private TStateType m_StateRooted;
        private TStateType m_StateMesmerized;

        public TStateType StateDoNothing { get { return m_StateDoNothing; } }
        public TStateType StateFly { get { return m_StateFly; } }
        public TStateType StatePuppet { get { return m_StatePuppet; } }
        public TStateType StateRooted { get { return m_StateRooted; } }
        public TStateType StateMesmerized { get { return m_StateMesmerized; } }
        

        public TUnitTemplateFlyer()
            : base()
        { }

        /// <summary>
        /// Fetched by fixed index rather than by name. GetLevel and the editor check both rely on
        /// index 2 holding the kill count.
        /// </summary>
        public TPropertyTypeInt PropertyTypeLevel { get { return GetPropertyInt(2); } }
        public TPropertyTypeDouble PropertyTypeDateEndRoot { get { return GetPropertyDouble(3); } }
        public TPropertyTypeDouble PropertyTypeDateEndMez { get { return GetPropertyDouble(4); } }


        public override bool IsActive() { return true; }
        public override bool AllowLongPathfinding() { return false; }
        public override bool IsFlying() { return true; }
        
	  /// <summary>
	  /// Takes the template data and the FX-to-duration table, both passed straight to the generic
	  /// base.
	  /// </summary>
	  public TUnitTemplateFlyer(TUnitTemplateDataFlyer data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval) : base(data, dicoFXToTimeInterval) {}

      //After Constructor, Slave initialization
      public override void Init(IRessourceLoader ressourceLoader)
      {
          base.Init(ressourceLoader);

          // Flyers show on the minimap, can be selected and shot, and the AI is told to target
          // them.
          IsOnMinimap = true;
          IsSelectionable = true;
          IsShootable = true;
          ShouldAIShootAtIt = true;

          TODX ODX = TODX.GetSingleton();
          // The kill-count property; its tip lists the same thresholds (1, 3, 6) that GetLevel
          // uses to compute levels.
          AddOrReUsePropertyInt(TODX.GetSingleton(), "/CommonProperty/Level", true, "Kills (0-6: 0=level0, 1=level1, 3=level2, 6=level3 )");

          // The returned property type gets a change callback, so every change of the root end
          // date calls LaunchRootFX_IFN.
          TPropertyTypeDouble prop = AddOrReUsePropertyDouble(TODX.GetSingleton(), "/CommonProperty/DateEndRoot", false, "DateEndRoot");
          ((TPropertyType)prop).OnPropertyChanged = new OnPropertyChanged(LaunchRootFX_IFN);

          AddOrReUsePropertyDouble(TODX.GetSingleton(), "/CommonProperty/DateEndMez", false, "DateEndMez");
          AddOrReUsePropertyDouble(ODX, "/CommonProperty/DateEndInvulnerability", false, "DateEndInvulnerability");
          AddOrReUsePropertyString(ODX, "/CommonProperty/VariableString", false, "VariableString");


          // Each state is registered under the template's database root and then given its
          // behaviour by a builder.
          m_StateDoNothing = AddState(ODX, "Do Nothing", "Z", UnitTemplateData.RootDatabaseName + "/DoNothing", false);
          new StateType.TStateTypeBuilderDoNothing().Build(m_StateDoNothing);

          m_StateFly = AddState(ODX, "Fly", "M", UnitTemplateData.RootDatabaseName + "/Fly", false);
          new StateType.TStateTypeBuilderFly().Build(m_StateFly);

          m_StatePuppet = AddState(ODX, "Puppet", "P", UnitTemplateData.RootDatabaseName + "/Puppet", false);
          new StateType.TStateTypeBuilderPuppet().Build(m_StatePuppet);

          m_StateRooted = AddState(ODX, "Rooted", "R", UnitTemplateData.RootDatabaseName + "/Rooted", false);
          // Rooted reuses the do-nothing builder with true, and Mesmerized uses the default
          // do-nothing builder. Both stay idle but remain distinct states the brain can return.
          new StateType.TStateTypeBuilderDoNothing(true).Build(m_StateRooted);

          m_StateMesmerized = AddState(ODX, "Mesmerized", "Mz", UnitTemplateData.RootDatabaseName + "/Mesmerized", false);
          new StateType.TStateTypeBuilderDoNothing().Build(m_StateMesmerized);




        }

      /// <summary>
      /// A flyer occupies no ground, so it does not block or get blocked by ground units.
      /// </summary>
      public override bool HasGroundCollision()
      {
          return false;
      }

        //After Constructor Master initialization or after Load(undo)
        protected override void AfterCreateUnitOnMaster(TUnit unit)
        {
            // A recovery command is launched only when its per-minute rate is positive; a zero or
            // negative rate launches nothing.
            base.AfterCreateUnitOnMaster(unit);

            //LifePoints recovery
            if (UnitTemplateData.LifePointRecoveryPercentPerMinute > 0)
                unit.LaunchCommand(new TCommandPeriodicLifeRecovery(UnitTemplateData.LifePointRecoveryPercentPerMinute, null));

            //ManaPoints recovery
            if (UnitTemplateData.ManaPointRecoveryPercentPerMinute > 0)
                unit.LaunchCommand(new TCommandPeriodicManaRecovery(UnitTemplateData.ManaPointRecoveryPercentPerMinute, null));

        }
        //After Constructor Master initialization or after Load(undo)
        protected override void AfterLoadUnitOnMaster(TUnit unit)
        {
            // Runs the same recovery setup as creation, so a unit restored by loading also gets
            // its life and mana recovery commands.
            base.AfterLoadUnitOnMaster(unit);
            //LifePoints recovery
            if (UnitTemplateData.LifePointRecoveryPercentPerMinute > 0)
                unit.LaunchCommand(new TCommandPeriodicLifeRecovery(UnitTemplateData.LifePointRecoveryPercentPerMinute, null));

            //ManaPoints recovery
            if (UnitTemplateData.ManaPointRecoveryPercentPerMinute > 0)
                unit.LaunchCommand(new TCommandPeriodicManaRecovery(UnitTemplateData.ManaPointRecoveryPercentPerMinute, null));
        }



	  #region Unit property

		/// <summary>
		/// Returns the FX to launch as feedback when a new order is given to this unit.
		/// </summary>
		public override int RetrieveOnNewOrderFXFeedbackCommand_OrZero() { return UnitTemplateData.OrderFeedbackFX; }
			
		/// <summary>
		/// Runs the base checks first. Only if they pass is the kill count checked against 0–6, and
		/// any value outside that range sets the error and rejects the save.
		/// </summary>
		public override bool CheckAndCorrectBeforeSaveInEditor(TUnit unit, out string error)
		{
			if (base.CheckAndCorrectBeforeSaveInEditor(unit, out error))
			{
				int killed = ((TPropertyInt)unit.FindProperty(PropertyTypeLevel)).IntValue;
				if (killed < 0 || killed > 6)
				{
					error = "Kills must be between 0 and 6.";
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Agility is the template agility plus a campaign tuning bonus for levels 1–3 (zero for
		/// level 0). With a unit, the sum then goes through the charm dexterity bonus. For example,
		/// Agility 20 and a level-2 bonus of 5 give 25 before charms; with a null unit the template
		/// agility is returned unchanged.
		/// </summary>
		public override int RetrieveAgilityOrMinusOne(TUnit unitOrNull)
		{
			int agilityBonus = 0;
			int nbKill;
			int nbKillForNext;
			if (unitOrNull != null)
			{
				// Only the level is needed here; the two kill counts returned through out are
				// ignored.
				switch (GetLevel(unitOrNull, out nbKill, out nbKillForNext))
				{
					case 1: agilityBonus = Message.Ressource.TConst.GetSingleton().GetConstCampaign(unitOrNull.World.IdCampaign).Tuning.AgilityBonus.Level1; break;
					case 2: agilityBonus = Message.Ressource.TConst.GetSingleton().GetConstCampaign(unitOrNull.World.IdCampaign).Tuning.AgilityBonus.Level2; break;
					case 3: agilityBonus = Message.Ressource.TConst.GetSingleton().GetConstCampaign(unitOrNull.World.IdCampaign).Tuning.AgilityBonus.Level3; break;
					default: agilityBonus = 0; break;
				}
			}

            if (unitOrNull != null)
            {
                TWeaponXPCategory weaponXPCategory = null;
                // The weapon XP category stays null unless the unit type implements IGetWeapon,
                // and it is passed on for the charm lookup.
                if (unitOrNull.UnitType is IGetWeapon)
                {
                    TWeapon w = (unitOrNull.UnitType as IGetWeapon).GetWeapon(unitOrNull);
                    weaponXPCategory = w.XPCategory;
                }
                return TCharmTypeDexterityBonus.ApplyCharmDexterityBonus(UnitTemplateData.Agility + agilityBonus, unitOrNull, weaponXPCategory);
            }

            return UnitTemplateData.Agility + agilityBonus;
		}
		
		/// <summary>
		/// Adds a level icon with progress toward the next level. For example, 4 kills give level 2
		/// with 1 kill done and 2 still needed, shown as 1 of 3. Level 3 has no progress bar, and
		/// level 0 uses a transparent image showing 0 of 1.
		/// </summary>
		protected void AddDynamicInfoForLevel_IFN(TUnit unitOrNull, TDynamicInfo dynamicInfo)
		{
			if (unitOrNull != null)
			{
				int nbKillBeforeNextLevel;
				int nbKillDone;
				switch (GetLevel(unitOrNull, out nbKillBeforeNextLevel, out nbKillDone))
				{
					case 1: dynamicInfo.AddItem(Message.Ressource.TConst.GetSingleton().Image.Unit.Level1, new TDynamicInfoItemProportion(nbKillDone, nbKillDone + nbKillBeforeNextLevel)); break;
					case 2: dynamicInfo.AddItem(Message.Ressource.TConst.GetSingleton().Image.Unit.Level2, new TDynamicInfoItemProportion(nbKillDone, nbKillDone + nbKillBeforeNextLevel)); break;
					case 3: dynamicInfo.AddItem(Message.Ressource.TConst.GetSingleton().Image.Unit.Level3, new TDynamicInfoEmpty()); break;
					default: dynamicInfo.AddItem(TImageConst.Transparent, new TDynamicInfoItemProportion(nbKillDone, nbKillDone + nbKillBeforeNextLevel)); break;
				}
			}
		}

        /// <summary>
        /// Agility is added whether or not a unit is given. Armor charms apply only with a unit,
        /// armor stats are added only if armor exists, and the level item always comes last.
        /// </summary>
        public override TDynamicInfo GetDynamicInfo(TUnit unitOrNull)
        {
            TDynamicInfo dynamicInfo = base.GetDynamicInfo(unitOrNull);
            TArmor armor = UnitTemplateData.Armor;
            if (unitOrNull != null)
            {
                TWeaponXPCategory weaponXPCategory = null;
                TDynamicInfoItemValue agility = new TDynamicInfoItemValue(RetrieveAgilityOrMinusOne(unitOrNull));
                dynamicInfo.AddItem(TDynamicInfoKeyConst.Agility, agility);
                
                armor = TCharmTypeArmor.ApplyCharmArmor(armor, unitOrNull, weaponXPCategory);
            }
            else
            {
                TDynamicInfoItemValue agility = new TDynamicInfoItemValue(RetrieveAgilityOrMinusOne(unitOrNull));
                dynamicInfo.AddItem(TDynamicInfoKeyConst.Agility, agility);
            }

            if (armor != null)
            {
                THelperArmor.FillDynamicInfo(armor.CreateArmorSynthetic(), dynamicInfo);
            }
            
            AddDynamicInfoForLevel_IFN(unitOrNull, dynamicInfo);

            return dynamicInfo;
        }

		/// <summary>
		/// Returns TRUE if the attack done on the target is successful (compare shooter's agility with target's agility).
		/// </summary>
		/// <param name="shooterAgilityOrMinusOne">Only used if shooterOrNull = NULL</param>
		public override bool IsDamageDone(TUnit shooterOrNull, int shooterAgilityOrMinusOne, TUnit target, int randomIntBetweenZeroAnd99, ILog loggerOrNull)
		{
			// When a shooter unit is present, its live agility replaces the value that was passed
			// in. The target's agility always comes from this type.
			if (shooterOrNull != null)
				shooterAgilityOrMinusOne = shooterOrNull.UnitType.RetrieveAgilityOrMinusOne(shooterOrNull);

            return base.IsDamageDone(shooterAgilityOrMinusOne, randomIntBetweenZeroAnd99, RetrieveAgilityOrMinusOne(target), loggerOrNull);
		}
		
		/// <returns>
		/// 0: when no kill
		/// 1 from level 1
		/// 2 from level 2
		/// 3 from level 3
		/// </returns>
		protected int GetLevel(TUnit unit, out int nbKillBeforeNextLevel, out int nbKillDoneForNextLevel)
		{
			// Thresholds: 0 kills gives level 0, 1–2 give level 1, 3–5 give level 2, and 6 or more
			// give level 3. nbKillDoneForNextLevel counts kills since the current level began. For
			// example, 2 kills give level 1 with 1 done and 1 still needed.
			int nbKillDone = ((TPropertyInt)unit.FindProperty(PropertyTypeLevel)).IntValue;
			
			if (nbKillDone >= 6)
			{
				nbKillBeforeNextLevel = 0;
				nbKillDoneForNextLevel = 0;
				return 3;
			}
			else if (nbKillDone >= 3)
			{
				nbKillBeforeNextLevel = 6 - nbKillDone;
				nbKillDoneForNextLevel = nbKillDone - 3;
				return 2;
			}
			else if (nbKillDone >= 1)
			{
				nbKillBeforeNextLevel = 3 - nbKillDone;
				nbKillDoneForNextLevel = nbKillDone - 1;
				return 1;
			}
			else
			{
				nbKillBeforeNextLevel = 1;
				nbKillDoneForNextLevel = 0;
				return 0;
			}
		}
		
        /// <summary>
        /// Returns null here. ApplyDamageFrom uses it to pick the charm armor category for the
        /// target, so subclasses can override it to supply one.
        /// </summary>
        protected virtual TWeaponXPCategory GetWeaponXPCategoryOrNull(TUnit unit)
        {
            return null;
        }

		public override void ApplyDamageFrom(TUnit targetUnit, int damage, bool isCritical, TUnit shooterUnitOrNull, TWeapon weaponOrNull, TPeople shooterPeopleOrNull, int randomIntBetweenZeroAnd99, bool canBeAvoidedWithAgility, out int damageDone)
		{
			int damageArmor;

            // -1 stands for "no agility". A weapon holding zero also gives -1 after the
            // subtraction below.
            int shooterAgilityOrMinusOne = -1;
            if (weaponOrNull != null)
            {
                shooterAgilityOrMinusOne = weaponOrNull.ShooterAgilityPlusOneOrZero - 1;
            }

            if (shooterUnitOrNull != null && weaponOrNull != null)
            {
                // The charm damage multiplier applies only when both the shooter and the weapon
                // are known; the result is truncated to int.
                damage = (int)(1.0 * damage * TCharmTypeDamageBonus.GetCharmDamageBonusMultiplicator(shooterUnitOrNull, weaponOrNull.XPCategory));
            }

			// Negative damage, or damage that cannot be dodged, skips the agility roll and always
			// goes through armor. Otherwise IsDamageDone decides whether the hit lands.
			if (damage < 0 || canBeAvoidedWithAgility == false || this.IsDamageDone(shooterUnitOrNull, shooterAgilityOrMinusOne, targetUnit, randomIntBetweenZeroAnd99, targetUnit.World))
			{
				TArmor armor = TCharmTypeArmor.ApplyCharmArmor(UnitTemplateData.Armor, targetUnit, GetWeaponXPCategoryOrNull(targetUnit));

                if (armor != null)
				{
					TArmorSynthetic armorSynthetic = armor.CreateArmorSynthetic();
					
					// Armor reduction also depends on the weapon, which may be null.
					int damageAfterArmor = armorSynthetic.ReduceDamage(damage, weaponOrNull);
					targetUnit.World.Log(0, () => "Damage after armor is " + damageAfterArmor + ", armor is " + armorSynthetic.GetDebugString());
					damageArmor = damageAfterArmor;
				}
				else
				{
					damageArmor = damage;
				}
			}
			else
			{
				// A dodged hit becomes 0 damage, but the level scaling and the base call still run
				// with that 0.
				damageArmor = 0;
			}

			int nbKill;
			int nbKillForNext;
			int level = this.GetLevel(targetUnit, out nbKill, out nbKillForNext);
			// Level 0 keeps the armored damage. Math.Round rounds halves to even, so 7 × 1.5 =
			// 10.5 becomes 10.
			int damageAfterLevel = damageArmor;
			switch (level)
			{
				case 1:
					damageAfterLevel = (int)Math.Round(damageArmor * targetUnit.World.Tuning.DamageReceivedMultiplicator.Level1);
					targetUnit.World.Log(0, () => "Damage after level " + level + " is " + damageAfterLevel); break;
				case 2:
					damageAfterLevel = (int)Math.Round(damageArmor * targetUnit.World.Tuning.DamageReceivedMultiplicator.Level2);
					targetUnit.World.Log(0, () => "Damage after level " + level + " is " + damageAfterLevel); break;
				case 3:
					damageAfterLevel = (int)Math.Round(damageArmor * targetUnit.World.Tuning.DamageReceivedMultiplicator.Level3);
					targetUnit.World.Log(0, () => "Damage after level " + level + " is " + damageAfterLevel); break;
			}
			base.ApplyDamageFrom(targetUnit, damageAfterLevel, isCritical, shooterUnitOrNull, weaponOrNull, shooterPeopleOrNull, randomIntBetweenZeroAnd99, canBeAvoidedWithAgility, out damageDone);
		}

        

		/// <summary>
		/// XP given on death scales with the unit's level. For example, template XP 10 at a level
		/// multiplier of 1.5 gives 15. A null unit yields the unscaled template XP.
		/// </summary>
		public override int RetrieveXP(TUnit unit)
		{
			if (unit != null)
			{
				int nbKill;
				int nbKillForNext;
				int level = this.GetLevel(unit, out nbKill, out nbKillForNext);
				int xp = UnitTemplateData.XP;
				switch (level)
				{
					case 1:
						xp = (int)Math.Round(xp * unit.World.Tuning.XPGivenMultiplicator.Level1);
						break;
					case 2:
						xp = (int)Math.Round(xp * unit.World.Tuning.XPGivenMultiplicator.Level2);
						break;
					case 3:
						xp = (int)Math.Round(xp * unit.World.Tuning.XPGivenMultiplicator.Level3);
						break;
				}
				return xp;
			}
			return UnitTemplateData.XP;
		}
		
	  #endregion Unit property

		#region brain
        /// <summary>
        /// The brain is only created on the master, where thinking happens.
        /// </summary>
        public override void InitOnMaster()
        {
            Brain = new TBrainFlyer();
        }


		/// <summary>
		/// Extends the base list, so base orders remain allowed alongside the move, attack-move,
		/// hold, guard and follow orders.
		/// </summary>
		public override TList<TOrderType> AllowedOrderTypeList()
		{
			TList<TOrderType> orderTypeList = base.AllowedOrderTypeList();

			orderTypeList.Add(TAIConst.OrderMoveWithDestination);
			orderTypeList.Add(TAIConst.OrderMoveAndAttackWithDestination);
			orderTypeList.Add(TAIConst.OrderHoldPosition);
			orderTypeList.Add(TAIConst.OrderGuardPosition);
			orderTypeList.Add(TAIConst.OrderFollowUnit);
			
			return orderTypeList;
		}
		#endregion Brain
	}

    /// <summary>
    /// Decides which flyer state a unit enters on each think, from the unit's current situation and
    /// its first order.
    /// </summary>
    public class TBrainFlyer : TBrainMoverBase
    {
        public TBrainFlyer()
            : base()
        { }

        /// <summary>
        /// The checks run in priority order: puppet trajectory, then mesmerize, then no order,
        /// hold, follow, and any other order treated as a destination.
        /// </summary>
        protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
        {
            TUnitTemplateFlyer unitType = unit.UnitType as TUnitTemplateFlyer;


            // A finished or invalid move order is cleared first, so the order checks below see the
            // current first order.
            KillMoveOrder_IFN(unit);

            if (unit.PuppetTrajectory != null)
            {
                stateParam = null;
                // Puppet and mesmerized states take no state parameter.
                return unitType.StatePuppet;
            }
            else if (THelperRootMez.IsMesmerized(unit))
            {
                stateParam = null;
                return unitType.StateMesmerized;
            }
            else if (unit.FirstOrder == null)
            {
                return LaunchThinkNothing(unit, unitType.StateDoNothing, unitType.StateRooted, out stateParam);
            }
            else if (unit.FirstOrder.OrderType == TAIConst.OrderHoldPosition)
            {
                return LaunchThinkNothing(unit, unitType.StateDoNothing, unitType.StateRooted, out stateParam);
            }
            else if (unit.FirstOrder.OrderType == TAIConst.OrderFollowUnit)
            {
                // The follow order is cast to TOrderWithUnit to read the unit to follow.
                TUnit unitToFollow = (unit.FirstOrder as TOrderWithUnit).UnitValue;
                return LaunchThinkNothingOrFollowUnit(unit, unitToFollow, unitType.StateDoNothing, unitType.StateFly, unitType.StateRooted, out stateParam);
            }
            else
            {
                // Every remaining order type is read as a TOrderWithDestination and handled as
                // flying toward that destination.
                TOrderWithDestination order = unit.FirstOrder as TOrderWithDestination;
                return LaunchThinkGoTo(unit, order.Destination, unitType.StateFly, unitType.StateRooted, out stateParam);
            }
        }
    }
}
