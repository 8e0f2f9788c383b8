/*
 * Turns a rally-point click into one AI request per unit in the unit list. Each request sets that
 * unit's rally-point Vector2D property to the clicked position, with the property index looked up
 * per unit through THelperBuild. The order group and target unit are not used, and the method
 * always returns true.
 */
namespace UnitTemplate.UnitType
{
    using global::Common;
    using global::Common.Unit;
    using global::Common.World;
    using global::Common.Generic;
    using Message.Interface;
    using global::Common.Geom;
    using global::Common.Helper;
    using UnitTemplate.Common;
    using global::Common.CommandProtocol;
    using global::Common.CommandBase;

    public class TSkillTargetTypeSetRallyPoint : UnitTemplate.Skill.TSkillTargetTypePosition
    {
        public TSkillTargetTypeSetRallyPoint()
        {
        }

        public override bool SendOrder(TSkill skill, ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition)
        {
            foreach (TUnit unit in unitList)
            {
                TCommandSetPropertyVector2D addY = new TCommandSetPropertyVector2D();
                addY.UnitId = unit.Id;
                addY.TargetVector2D = targetPosition;
                addY.PropertyIndice = THelperBuild.GetRallyPointPropertyIndice(unit);
                sendAIRequest.SendAIRequest(addY);
            }
            return true;
        }
    }
}
