using Common;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.Skill
{
    // @brief   Describe a skill which has a unit as target.
	[ODXDoc(Name = "Unit target", Tip = "Skill must be used on a unit target.")]
	public class TSkillTargetTypeUnit : TSkillTargetTypeWithTarget
	{
    	#region Constructor.

        // @brief   Construct a unit targeted skill.
		public TSkillTargetTypeUnit():
		base()
		{}

        // @brief   Construct a unit targeted skill with custom params.
		public TSkillTargetTypeUnit(int mousePointer, int mouseFX) :
		base(mousePointer, mouseFX)
		{}

        #endregion

        #region Overrides

		public override bool IsEnabled(TUnit unit)
		{
            var world = unit.World;
			// Arcade avatars aim at their current target, so the skill is usable only while one
			// exists; the client data check keeps the lookup from hitting null.
			if (world.IsArcadeMode && world.WorldClientData != null && unit.UnitType.IsAvatar())
			{
				return world.WorldClientData.AvatarCurrentTarget != null;
			}

			// Any other case, including arcade non-avatars, uses the base rules.
			return base.IsEnabled(unit);
		}

		public override bool IsDirectExecution(TUnit unit, out TUnit target)
		{
			var world = unit.World;
			if (world.IsArcadeMode && world.WorldClientData != null && unit.UnitType.IsAvatar())
			{
				// No current target means no direct execution; target is then null.
				target = world.WorldClientData.AvatarCurrentTarget;
				return target != null;
			}

			return base.IsDirectExecution(unit, out target);
		}

        /// <summary>
        /// Handle skill orders
        /// </summary>
        /// <param name="targetUnit">Target (enemy) Unit (needed for debug purpose)</param>
        /// <param name="targetPosition">The Position that should be applied as delta for every unit in their group-area</param>
		public override bool SendOrder(TSkill skill, ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition)
		{
            // check if target was not done during the border hit
            if (targetUnit == null)
                return true;
        	
            return ProtectedSendOrder(skill, sendAIRequest, orderGroup, unitList, targetUnit, targetPosition);
		}

		public override TVector2D CurrentTargetPosition(TUnit unit, TOrderWithAll orderWithAll)
		{
			if (orderWithAll.UnitValue != null)
			{
				return orderWithAll.UnitValue.Position2D;
			}

			// With no unit in the order, the caster's own position is reported.
			return unit.Position2D;
		}

		#endregion
	}
}
