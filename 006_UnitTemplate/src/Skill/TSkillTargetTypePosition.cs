using Common;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.Skill
{
    // @brief   Order type executed with a position target.
	[ODXDoc(Name = "Position target", Tip = "Skill must be used on a position target.")]
	public class TSkillTargetTypePosition : TSkillTargetTypeWithTarget
	{
    	#region Constructor.

        // @brief   Construct a position targeted skill.
		public TSkillTargetTypePosition():
		base()
		{}

        // @brief   Construct a position targeted skill with custom params.
		public TSkillTargetTypePosition(int mousePointer, int mouseFX) :
		base(mousePointer, mouseFX)
		{}

        #endregion

        #region Overrides

        public override bool SendOrder(TSkill skill, ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition)
		{
            // Any clicked unit is dropped: a position skill is always ordered at targetPosition
            // alone.
            return ProtectedSendOrder(skill, sendAIRequest, orderGroup, unitList, null, targetPosition);
		}

        public override TVector2D CurrentTargetPosition(TUnit unit, TOrderWithAll orderWithAll)
		{
			// A unit held in the order takes precedence, so its current position is reported;
			// otherwise Destination.
			if (orderWithAll.UnitValue != null)
			{
				return orderWithAll.UnitValue.Position2D;
			}

			return orderWithAll.Destination;
		}

		#endregion
	}
}
