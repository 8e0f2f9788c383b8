/*
 * Runs a skill chosen by the integer in the unit's TStateParamAll, looking the skill up again in
 * every callback. Both entry callbacks report the skill's use; the master-or-slave-only one first
 * propagates position and orientation. The waiting command wraps the skill's own state command in
 * a sequence. When the unit's first order is a skill order, it appends a command that ends that
 * order.
 */
using Common;
using Common.Geom;
using Common.Unit;
using Common.CommandBase;
using Common.CommandProtocol;
using Common.Helper;
using Common.World;
using Common.ODX;

namespace UnitTemplate.StateType
{
    public class TStateTypeBuilderSkill : TStateTypeBuilder
    {
        /// <summary>
        /// Handed to the skill's state command as IGetFXById, so the loader passed in must also
        /// implement that interface or the cast throws.
        /// </summary>
        private Message.Interface.IRessourceLoader m_RessourceLoader;

        public TStateTypeBuilderSkill(Message.Interface.IRessourceLoader ressourceLoader)
        {
            m_RessourceLoader = ressourceLoader;
        }
        #region copy and constructor
        public override void Build(TStateType stateType)
        {
            stateType.CreateWaitingCommandOnMasterOrSlaveOnly = Skill_CreateWaitingCommandOnMasterOrSlaveOnly;
            stateType.OnEnterOnSlave = Skill_OnEnterOnSlave;
            stateType.OnEnterOnMasterOrSlaveOnly = Skill_OnEnterOnMasterOrSlaveOnly;
        }
        #endregion

        #region skill



        private void Skill_OnEnterOnSlave(TUnit unit)
        {

            // Requires the state parameter to be a TStateParamAll whose IntValue names a skill of
            // this unit type.
            TSkill skill = unit.UnitType.FindSkillOrNull(unit, (unit.State.StateParam as TStateParamAll).IntValue);
            skill.UsageType.NotifyUse(unit, skill);
        }
        private void Skill_OnEnterOnMasterOrSlaveOnly(TUnit unit)
        {
            unit.PropagatePositionOrientation_IFN();
            TSkill skill = unit.UnitType.FindSkillOrNull(unit, (unit.State.StateParam as TStateParamAll).IntValue);
            skill.UsageType.NotifyUse(unit, skill);
        }

        private TCommand Skill_CreateWaitingCommandOnMasterOrSlaveOnly(TUnit unit, double nbSecondAlreadyElapsed)
        {
            TCommandSequence seq = new TCommandSequence();
            seq.List = new global::Common.Generic.TList<TCommand>();
            TSkill skill = unit.UnitType.FindSkillOrNull(unit, (unit.State.StateParam as TStateParamAll).IntValue);
            // The skill's StateOfUnit decides the actual commands; this builder only adds the
            // order-ending step after them.
            TCommand cmd = skill.StateOfUnit.CreateWaitingCommandOnMasterOrSlaveOnly(unit, nbSecondAlreadyElapsed, (IGetFXById)m_RessourceLoader);
            seq.List.Add(cmd);
            if (unit.FirstOrder != null && unit.FirstOrder.OrderType == TAIConst.OrderSkill)
            {
                TCommandKillOrder killOrder = new TCommandKillOrder();
                killOrder.UnitId = unit.Id;
                seq.List.Add(killOrder);
            }
            return seq;

        }


        #endregion


    }
}
