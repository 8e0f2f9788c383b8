/*
 * Defines the concrete mover unit type and the seven state types its brain chooses from. Init
 * registers two extra properties, then creates each state and configures it with a builder.
 * InitOnMaster installs TBrainMover, which reads these states through the public getters, so Init
 * must run before the brain thinks; until then every getter returns null. Life recovery is gated
 * to the idle and move states. This type also adds six order types to those of its base, and adds
 * level progress to the dynamic info.
 */
using System;
using Common;
using Common.Base;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Common.World;
using Message;
using Message.Helper;
using Message.Interface;
using Message.Ressource;
using Message.Unit;
using UnitTemplate;
using UnitTemplate.Common;
using UnitTemplate.StateType;
using UnitTemplate.UnitType;

namespace UnitTemplate.UnitType
{
   //mover with all state
   public class TUnitTemplateMover : TUnitTemplateMoverBase<TUnitTemplateDataMover>
   {
      /// <summary>
      /// Each state field is assigned once, in Init, and its getter exposes the same instance that
      /// TBrainMover returns and DoLifeRecovery compares against.
      /// </summary>
      private TStateType m_StateDoNothing;
      public TStateType StateDoNothing { get { return this.m_StateDoNothing; } }

      private TStateType m_StateMove;
      public TStateType StateMove { get { return this.m_StateMove; } }

      private TStateType m_StatePuppet;
      public TStateType StatePuppet { get { return this.m_StatePuppet; } }

      private TStateType m_StateRooted;
      public TStateType StateRooted { get { return this.m_StateRooted; } }

      private TStateType m_StateMesmerized;
      public TStateType StateMesmerized { get { return this.m_StateMesmerized; } }

      private TStateType m_StateSkill;
      public TStateType StateSkill { get { return this.m_StateSkill; } }

      private TStateType m_StateSkillRooted;
      public TStateType StateSkillRooted { get { return this.m_StateSkillRooted; } }



      public TUnitTemplateMover()
         : base()
      {
      }



      public TUnitTemplateMover(TUnitTemplateDataMover data, TDictionary<int, global::Common.CommandBase.TTimeInterval> dicoFXToTimeInterval)
         : base(data, dicoFXToTimeInterval)
      {
      }



      public override void Init(IRessourceLoader ressourceLoader)
      {
         base.Init(ressourceLoader);
         // These flags are set after base.Init, so they take precedence over any value the base
         // assigns.
         this.IsSelectionable = true;
         this.IsShootable = true;
         this.ShouldAIShootAtIt = true;

         // The ODX singleton is the database in which both the properties and the states are
         // registered.
         var odx = TODX.GetSingleton();

         //props
         this.AddOrReUsePropertyDouble(odx, "/CommonProperty/DateEndInvulnerability", false, "DateEndInvulnerability");
         this.AddOrReUsePropertyString(odx, "/CommonProperty/VariableString", false, "VariableString");

         //states
         this.m_StateDoNothing = this.AddState(odx, "Do Nothing", "Z", this.UnitTemplateData.RootDatabaseName + "/DoNothing", false);
         new TStateTypeBuilderDoNothing(false, true).Build(this.m_StateDoNothing);
         this.m_StateMove = this.AddState(odx, "Move", "M", this.UnitTemplateData.RootDatabaseName + "/Move", false);
         new TStateTypeBuilderMove(null, 0d).Build(this.m_StateMove);
         this.m_StatePuppet = this.AddState(odx, "Puppet", "P", this.UnitTemplateData.RootDatabaseName + "/Puppet", false);
         new TStateTypeBuilderPuppet().Build(this.m_StatePuppet);
         this.m_StateRooted = this.AddState(odx, "Rooted", "R", this.UnitTemplateData.RootDatabaseName + "/Rooted", false);
         // Rooted uses the same builder as do-nothing, but with true as its first argument;
         // mesmerized below is built exactly like do-nothing.
         new TStateTypeBuilderDoNothing(true, true).Build(this.m_StateRooted);
         this.m_StateMesmerized = this.AddState(odx, "Mesmerized", "Mz", this.UnitTemplateData.RootDatabaseName + "/Mesmerized", false);
         new TStateTypeBuilderDoNothing(false, true).Build(this.m_StateMesmerized);
         this.m_StateSkill = this.AddState(odx, "Skill", "K", this.UnitTemplateData.RootDatabaseName + "/Skill", true);
         new TStateTypeBuilderSkill(ressourceLoader).Build(this.m_StateSkill);
         this.m_StateSkillRooted = this.AddState(odx, "SkillRooted", "Kr", this.UnitTemplateData.RootDatabaseName + "/SkillRooted", true);
         new TStateTypeBuilderSkill(ressourceLoader).Build(this.m_StateSkillRooted);
      }



      /// <summary>
      /// Compares state objects by reference against this type's own states. A unit with no state,
      /// or in any other state such as rooted, skill or puppet, gives false. The base passes this
      /// method as the gate to the periodic life recovery command.
      /// </summary>
      protected override Boolean DoLifeRecovery(TUnit unit)
      {
         return unit.State != null && (unit.State.StateType == this.m_StateDoNothing || unit.State.StateType == this.m_StateMove);
      }



      public override void InitOnMaster()
      {
         // The brain is assigned only by this master-side initialiser.
         this.Brain = new TBrainMover();
      }



      public override TList<TOrderType> AllowedOrderTypeList()
      {
         // Adds to the base list. Guard position and move-and-attack have no branch of their own
         // in TBrainMover and end in its simple-move branch.
         var ret = base.AllowedOrderTypeList();
         ret.Add(TAIConst.OrderMoveWithDestination);
         ret.Add(TAIConst.OrderMoveAndAttackWithDestination);
         ret.Add(TAIConst.OrderHoldPosition);
         ret.Add(TAIConst.OrderGuardPosition);
         ret.Add(TAIConst.OrderSkill);
         ret.Add(TAIConst.OrderFollowUnit);

         return ret;
      }



      /* virtual */
      public override TDynamicInfo GetDynamicInfo(TUnit unitOrNull)
      {
         TDynamicInfo dynamicInfo = base.GetDynamicInfo(unitOrNull);

         // Appends the level icon and kill progress after the base info.
         this.AddDynamicInfoForLevel_IFN(unitOrNull, dynamicInfo);

         return dynamicInfo;
      }
   }
}
