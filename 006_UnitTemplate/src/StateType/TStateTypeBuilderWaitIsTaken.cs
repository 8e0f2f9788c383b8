/*
 * Sets up a state that keeps re-running a wait of testPeriod seconds until IsTargetDetected
 * reports that the unit has been taken. It looks for nearby avatars that are alive, started, have
 * positive speed and intersect the configured surface. An avatar whose first order is to use this
 * unit counts as taking it, subject to pickup and crafting checks when the unit is an artifact. An
 * artifact holding gold is also taken by mere contact. Build installs the command factory and the
 * given exit callback.
 */
using System;
using Common;
using Common.Unit;
using Common.CommandBase;
using Common.CommandIA;
using Common.Avatar;
using Common.Helper;
using UnitTemplate.UnitType;
using UnitTemplate.Common;
using Message.Interface;

namespace UnitTemplate.StateType
{
    public class TStateTypeBuilderWaitIsTaken : TStateTypeBuilder
    {
        private double m_TestPeriod;
        private TSurface m_Surface;
        private Action<TUnit> m_OnExitOnMasterOrSlaveOnly;
        /// <summary>
        /// When false, equipment space is not checked before a pickup.
        /// </summary>
        bool m_CheckForAvailableSpaceInEquipment;

        private IRessourceLoader m_RessourceLoader = null;

        public TStateTypeBuilderWaitIsTaken(
            double testPeriod, bool checkForAvailableSpaceInEquipment, 
            TSurface surface, Action<TUnit> onExitOnMasterOrSlaveOnly, IRessourceLoader ressourceLoader)
        {
            m_RessourceLoader = ressourceLoader;
            m_TestPeriod = testPeriod;
            m_Surface = surface;
            m_CheckForAvailableSpaceInEquipment = checkForAvailableSpaceInEquipment;
            m_OnExitOnMasterOrSlaveOnly = onExitOnMasterOrSlaveOnly;
        }

        override public void Build(TStateType stateType)
        {
            stateType.CreateWaitingCommandOnMasterOrSlaveOnly = Detect_CreateWaitingCommandFunction;
            stateType.OnExitOnMasterOrSlaveOnly = m_OnExitOnMasterOrSlaveOnly;
        }

        private TCommand Detect_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
        {
            // Each call builds a new repeat: wait m_TestPeriod seconds, with IsTargetDetected as
            // the exit condition.
            TCommandWait com = new TCommandWait(m_TestPeriod);
            TConditionCallFunctionWithUnit cond = new TConditionCallFunctionWithUnit(IsTargetDetected);
            TCommandRepeat repeat = new TCommandRepeat();
            repeat.Command = com;
            repeat.ExitIfConditionIsTrue = cond;
            return repeat;
        }

        private bool IsTargetDetected(TUnit unit)
        {
            // The grid query narrows candidates to the surface's bounding box. Intersect below
            // then makes the exact test.
            foreach (TUnit other in unit.World.UnitGrid.Select(m_Surface.GetBoundingBox(unit)))
            {
                if (!other.Killed
                    && other.UnitType.IsAvatar() 
                    && other.Started 
                    && other.UnitType.RetrieveSpeed(other)>0
                    && m_Surface.Intersect(unit,other))
                {
                    // The candidate's first order must be a use-unit order aimed at this very
                    // unit.
                    if (other.FirstOrder !=null
                        && other.FirstOrder.OrderType == TAIConst.OrderUseUnit
                        && (((TOrderWithUnit)other.FirstOrder).UnitValue == unit))
                    {
                        if (unit.UnitType is TUnitTemplateArtifact)
                        {
                            TEquipment equipment = THelperAvatar.GetEquipment(other);
                            TUnitTemplateArtifact template = (TUnitTemplateArtifact)unit.UnitType;
                            TArtifactInstance instance = ((TPropertyObject)unit.FindProperty(template.PropertyTypeArtifactInstance)).ObjectValue as TArtifactInstance;
                            // A missing artifact instance ends the whole scan with false, without
                            // looking at any remaining candidates.
                            if (instance == null) return false;
                            TArtifact artifact = m_RessourceLoader.GetArtifact(instance.IdArtifact);
                            // Gold can always be picked up. Otherwise pickup is allowed when the
                            // space check is disabled or the artifact fits in the equipment.
                            bool canPickUp = (
                                instance.IdArtifact == TArtifactConst.GOLD // on peut toujours recuperer de l'or
                                || !m_CheckForAvailableSpaceInEquipment
                                || artifact.CanAddToEquipment(instance, equipment, m_RessourceLoader)); 
                            // The artifact must also be craftable from the equipment. The
                            // ingredient count returned is not used.
                            return canPickUp && equipment.CanCraftArtifact(artifact, out int ingredientHowMuch);
                        }
                        else if (unit.UnitType is TUnitTemplateMoverTalker)
                        {
                           return true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else if (unit.UnitType is TUnitTemplateArtifact)
                    {
                        TEquipment equipment = THelperAvatar.GetEquipment(other);
                        TUnitTemplateArtifact template = (TUnitTemplateArtifact)unit.UnitType;
                        TArtifactInstance instance = ((TPropertyObject)unit.FindProperty(template.PropertyTypeArtifactInstance)).ObjectValue as TArtifactInstance;
                        if (instance == null) return false;
                        TArtifact artifact = m_RessourceLoader.GetArtifact(instance.IdArtifact);
                        return (
                            instance.IdArtifact == TArtifactConst.GOLD); // on peut toujours recuperer de l'or
                    }
                }
            }
            // Reached when no candidate satisfies any of the branches above.
            return false;
        }
    }
}
