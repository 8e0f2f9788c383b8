/*
 * Defines skills as data-described objects built from an availability condition, a target type, a
 * usage type and a unit-state descriptor. TSkill delegates the target position to its target type
 * and builds documentation by stacking the name, state and usage parts vertically.
 * TSkillTargetType.ProtectedSendOrder turns a skill use into one batch of commands for all
 * suitable units and sends it once. TSkillUsageType exposes a public enable check that forwards to
 * a protected abstract one, plus optional use notification and documentation.
 */
using System;

using Common.ODX;
using Common.Avatar;
using Common.CommandBase;
using Common.Generic;
using Common.Interface;
using Common.Base;
using Common.Geom;

namespace Common.Unit
{
	public class TSkill : TSuper
	{
		// Old: show "Skill_"+NameToBeTranslated.
		// Then show DescriptionToBeTranslated.
		[ODXConstraintIsString(Tip = "Skill name to translate")]
		[ODX]
		public string NameToBeTranslated; // Init: Empty string = no action

		/// <summary>
		/// GetDescription returns null when this is null, empty or only whitespace.
		/// </summary>
		[ODX]
		[ODXConstraintIsString(Tip = "Skill descriptipn to translate (optional)")]
		public string DescriptionToBeTranslated; // Init: Empty string = no action

		[ODXConstraintIsImage(Tip = "Icon in user interface.")]
		[ODX]
		public Int32 Icon;

		/// <summary>
		/// A null condition means the skill is available; see IsAvailableForUnit.
		/// </summary>
		[ODXConstraintIsObjectNullOrConstraintOK(Tip="Is Skill available for unit (default is true)?")]
		[ODX]
		public TConditionOnUnit IsAvailable;

		/// <summary>
		/// CurrentTargetPosition and GetDoc dereference TargetType, UsageType and StateOfUnit
		/// without a null check, so they rely on the not-null constraints.
		/// </summary>
		[ODX]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Target type for skill.")]
		public TSkillTargetType TargetType;

		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Usage type for skill.")]
		[ODX]
		public TSkillUsageType UsageType;

		[ODX]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "State description of unit when skill is used.")]
		public TStateDescriptor StateOfUnit;

		// Hack
		public int BackgroundIcon;

		public TSkill()
		{
		}
		
		/// <summary>
		/// To know where to targetPosition for TSkillTargetPositionType.
		/// </summary>
		public TVector2D CurrentTargetPosition(TUnit unit, TOrderWithAll orderWithAll)
		{	
			// The position comes entirely from the configured target type.
			return TargetType.CurrentTargetPosition(unit, orderWithAll);
		}

		public TInterfaceBuilder GetDescription(IGetI18NValue getI18NValue)
		{
			if (this.DescriptionToBeTranslated != null && this.DescriptionToBeTranslated.Trim() != "")
			{
				TInterfaceBuilder interfaceBuilderMessage = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, this.DescriptionToBeTranslated), false);
				return interfaceBuilderMessage;
			}
			else
			{
				return null;
			}
		}
		
		public TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, bool isArcadeMode)
		{
			TInterfaceBuilder resultetTest = null;
			// The name line is omitted in arcade mode, and its translation key is the name
			// prefixed with "Skill_".
			if (this.NameToBeTranslated != null && this.NameToBeTranslated.Trim() != "" && !isArcadeMode)
			{
				resultetTest = new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Skill_" + this.NameToBeTranslated), false);
			}
			
			TInterfaceBuilder docState = this.StateOfUnit.GetDoc(getI18NValue);
			if (resultetTest != null)
			{
				// With a name, state and usage, the result is grid(grid(name, state), usage). With
				// no name and a null usage doc, the state doc alone is returned, and it may itself
				// be null.
				resultetTest = TInterfaceBuilderGrid.EncapsulateInAGridVertical(resultetTest, docState);
			}
			else
			{
				resultetTest = docState;
			}

			TInterfaceBuilder docUsage = this.UsageType.GetDoc(getI18NValue);
			if (docUsage != null)
			{
				if (resultetTest != null)
				{
					return TInterfaceBuilderGrid.EncapsulateInAGridVertical(resultetTest, docUsage);
				}
				else
				{
					return docUsage;
				}
			}
			else
			{
				return resultetTest;
			}
		}

		/// <summary>
		/// Get if skill is available (Not already done for one order...)
		/// </summary>
		public bool IsAvailableForUnit(TUnit unit)
		{
			// Both the optional condition must hold and the unit's current order must be
			// interruptible.
			return (this.IsAvailable == null || this.IsAvailable.IsTrue(unit)) && unit.CurrentOrderCanBeInterrupted();
		}
	}

	// TSkillTargetNone
	// TSkillTargetUnit
	// TSkillTargetArea
	// TSkillTargetSelf
	public abstract class TSkillTargetType : TSuper
	{	
		// Internal
		public abstract bool IsDirectExecution(TUnit unit, out TUnit target);
		
		public abstract bool IsRangeNecessary { get; }
		public abstract double RangeToTarget { get; }

		public TSkillTargetType()
		{
		}

		/// <summary>
		/// To send skill to a specific unit.
		/// </summary>
		public abstract bool SendOrder(TSkill skill, ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition);

		/// <summary>
		/// To know where to targetPosition for this skill.
		/// </summary>
		public abstract TVector2D CurrentTargetPosition(TUnit unit, TOrderWithAll orderWithAll);
		
		/// <summary>
		/// To know which mouse pointer to display.
		/// </summary>
		/// <returns></returns>
		public abstract int GetMousePointer();
		
		/// <summary>
		/// To know which mouse fx to display.
		/// </summary>
		/// <returns></returns>
		public abstract int GetMouseFX();

		public abstract int Icon();

		/// <summary>
		/// To send skill - there
		/// </summary>
		protected bool ProtectedSendOrder(TSkill skill, ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition)
		{
			// All commands for all units go into this single list, which is sent once at the end.
			TCommandWithLocalVariable commandList = new TCommandWithLocalVariable();
			commandList.List = new TList<Common.CommandBase.TCommandAtomic>();

			foreach (TUnit unit in unitList)
			{
				// Units whose type does not allow the skill order are skipped and get no commands.
				if (unit.UnitType.AllowedOrderTypeList().Contains(TAIConst.OrderSkill))
				{
					// Get if the skill isn't in process
					bool currentOrderCanBeInterrupted = unit.CurrentOrderCanBeInterrupted();

					// Get if skill is already in progress
					// Get if we i'm in process with this skill
					if (currentOrderCanBeInterrupted && unit.FirstOrder != null && unit.FirstOrder.OrderType == TAIConst.OrderSkill &&
						((unit.FirstOrder as TOrderWithAll).UnitValue == targetUnit && (unit.FirstOrder as TOrderWithAll).IntValue == unit.UnitType.FindIndexOfSkill(unit, skill)))
					{
						// If the unit is already running this skill on the same target unit, with
						// the same skill index as set below, its order is not killed. A new
						// create-order command is still added.
						currentOrderCanBeInterrupted = false;
					}

					if (unit.FirstOrder != null)
					{
						if (currentOrderCanBeInterrupted)
						{
							// The current order is killed and the unit is pinned at its present
							// position, with the master position also set.
							commandList.List.Add(new Common.CommandProtocol.TCommandKillOrder() { UnitId = unit.Id });
							commandList.List.Add(new Common.CommandProtocol.TCommandSetMatrix() { UnitId = unit.Id, Position2D = unit.Position2D, SetMasterPosition2D = true });
						}
					}

					// Reset the trajectory
					unit.Trajectory = null;

					// For arcade and architecte.
					// Don't need that on Strategy.
					if (targetUnit == null)
					{
						// When the skill aims at a position instead of a unit, a scan is requested
						// immediately with that position.
						unit.World.WorldClientData.ScannerManager.ScanNow(unit, true, targetPosition);
					}

					// Event: <= TOrderSkill.CreateCommandForWizard <= Something.GreatPowerOrder <= Here
					Common.CommandProtocol.TCommandCreateOrder commandCreateOrder = new Common.CommandProtocol.TCommandCreateOrder(unit.Id);
					commandCreateOrder.OrderType = TAIConst.OrderSkill;
					if (targetUnit != null)
						commandCreateOrder.UnitRefId = targetUnit.Id;
					// The order refers to the skill by its index in the unit type; the same index
					// is compared in the already-running check above.
					commandCreateOrder.IntValue = unit.UnitType.FindIndexOfSkill(unit, skill);
					commandCreateOrder.SetAll(targetPosition);
					commandCreateOrder.SetOtherUnitInOrderGroupOrNull(orderGroup);
					commandCreateOrder.ReceivedTime = unit.World.Scheduler.GameTimeInSeconds;
					commandList.List.Add(commandCreateOrder);

					// Hack for arcade architect... to know on which unit the avatar is targetted.
					if (unit.UnitType.IsAvatar() && unit.FirstOrder != null && unit.FirstOrder.OrderType == TAIConst.OrderAttackUnit && (unit.FirstOrder as TOrderWithUnit).UnitValue != null)
					{
						// When an avatar's first order is attacking a unit, that unit's id is
						// written into the property found at the ODX path
						// "/Avatar/LastTargettedUnit" in the unit type's property list.
						Common.CommandProtocol.TCommandSetPropertyUnit commandSetPropertyUnit = new Common.CommandProtocol.TCommandSetPropertyUnit();
						commandSetPropertyUnit.UnitId = unit.Id;
						commandSetPropertyUnit.TargetUnitId = (unit.FirstOrder as TOrderWithUnit).UnitValue.Id;
						TPropertyType propertyTypeLastTargettedUnit = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>("/Avatar/LastTargettedUnit");
						commandSetPropertyUnit.PropertyIndice = unit.UnitType.PropertyList.IndexOf(propertyTypeLastTargettedUnit);
						commandList.List.Add(commandSetPropertyUnit);
					}
				}
			}

			// The batch is sent even when no unit qualified, and the method always returns true.
			sendAIRequest.SendAIRequest(commandList);

			return true;
		}
		
		/// <summary>
		/// Enabled by default; subclasses may override.
		/// </summary>
		public virtual bool IsEnabled(TUnit unit)
		{
			return true;
		}
	}

	public abstract class TSkillUsageType : TSuper
	{
		public TSkillUsageType()
		{
		}
	
		/// <summary>
		/// Public entry that forwards to the subclass's ProtectedIsEnableNow, which also reports
		/// proportionWaitDone.
		/// </summary>
		public bool IsEnableNow(TUnit unit, TSkill skill, out double proportionWaitDone)
		{
			return ProtectedIsEnableNow(unit, skill, out proportionWaitDone);
		}

		public virtual void NotifyUse(TUnit unit, TSkill skill)
		{
		}

		protected abstract bool ProtectedIsEnableNow(TUnit unit, TSkill skill, out double proportionWaitDone);

		public virtual TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
		{
			return null;
		}

		public abstract int ManaNeeded();
	}
}
