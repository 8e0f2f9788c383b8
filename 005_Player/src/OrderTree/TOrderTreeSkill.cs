/*
 * Builds and caches the skill buttons of the order tree, one normal and one cancel node for each
 * skill and shortcut key, shared across calls through two static dictionaries. CreateOrderTree and
 * CreateOrderTreeCancel give each node the first shortcut key that the caller's list of registered
 * nodes does not already use. A normal node checks whether its skill can be used and sends the
 * skill's own order. A cancel node only matches units running that skill, and stops them where
 * they stand.
 */
using Client.Misc;
using Common;
using Common.Avatar;
using Common.Base;
using Common.CommandBase;
using Common.CommandProtocol;
using Common.Geom;
using Common.Helper;
using Common.Delaunay;
using Common.Generic;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Common.World;
using Client.View;
using Message.Interface;
using Message.Ressource;
using Message.Unit;
using UnitTemplate.UnitType;
using System;

namespace Player.OrderTree
{
    public class TOrderTreeSkill : TOrderTreeLeef
    {
        #region Field
        /// <summary>
        /// The skill that decides this node's doc text, icons, cursor, availability and the order
        /// it sends.
        /// </summary>
        readonly public TSkill Skill;
        /// <summary>
        /// The shortcut key picked when the node was built, returned by Key.
        /// </summary>
        string m_Key;
        /// <summary>
        /// True for the cancel variant: it stops a running skill instead of starting it.
        /// </summary>
        bool m_IsCancel;
        /// <summary>
        /// Cache of normal nodes, keyed by skill and then by shortcut key. It is static, so every
        /// caller shares it until ClearCache runs.
        /// </summary>
        static TDictionary<TSkill, TDictionary<TString, TOrderTreeSkill>> m_Dico = new TDictionary<TSkill, TDictionary<TString, TOrderTreeSkill>>();
        /// <summary>
        /// Same layout as m_Dico, but only for cancel nodes, so a skill's normal and cancel node
        /// can use the same key without replacing each other.
        /// </summary>
        static TDictionary<TSkill, TDictionary<TString, TOrderTreeSkill>> m_DicoCancel = new TDictionary<TSkill, TDictionary<TString, TOrderTreeSkill>>();

        #endregion

        #region Constructor
        /// <summary>
        /// The doc text comes from the skill at build time, so a cached node keeps the text it was
        /// first built with.
        /// </summary>
        public TOrderTreeSkill(IGetI18NValue getI18NValue, bool isArcadeMode, TSkill skill, string key, TOrderTree parent, bool isCancel)
            : base(skill.GetDoc(getI18NValue, isArcadeMode), parent)
        {
            this.Skill = skill;
            this.m_Key = key;
            this.m_IsCancel = isCancel;
        }

        /// <summary>
        /// Empties both caches, so the next Create call builds fresh nodes with the current doc
        /// text.
        /// </summary>
        public static void ClearCache()
        {
            m_Dico.Clear();
            m_DicoCancel.Clear();
        }
        #endregion

        #region basic Feature
        public override bool IsCancel
        {
            get
            {
                return m_IsCancel;
            }
        }

        public override string Key
        {
            get
            {
                return m_Key;
            }
        }

        /// <summary>
        /// Walks the shortcut keys in order and returns the cached node for the first key that no
        /// registered node uses. For example, with keys Q, W, E and a registered node on Q, it
        /// returns the node for (skill, W). It returns null if every key is taken or there are no
        /// keys.
        /// </summary>
        public static TOrderTree CreateOrderTree(IGetI18NValue getI18NValue, bool isArcadeMode, TSkill skill, TList<TOrderTree> alreadyRegisteredOrderTreeList)
        {
            // Which key set is used comes from the storage singleton's arcade flag, not from
            // isArcadeMode, which is only passed on to the doc text.
            foreach (string key in TStorageSingleton.GetSingleton().IsArcadeMode ? (
                TAbstractKeyboardManager.GetSingleton()).Shortcuts.GetUnitGroupKeys() : (
                TAbstractKeyboardManager.GetSingleton()).Shortcuts.GetSkillKeys())
            {

                // Linear scan of the registered list. A match on Key skips this shortcut and moves
                // on to the next one.
                bool already = false;
                for (int i = 0; i < alreadyRegisteredOrderTreeList.Count; i++)
                {
                    TOrderTree value = alreadyRegisteredOrderTreeList[i];
                    if (value.Key == key)
                    {
                        already = true;
                        break;
                    }
                }
                if (!already)
                {
                    // The inner dictionary and the node are made only on first use, so later calls
                    // for the same skill and key return the same object, which has a null parent.
                    if (!m_Dico.ContainsKey(skill))
                        m_Dico[skill] = new TDictionary<TString, TOrderTreeSkill>();
                    if (!(m_Dico[skill]).ContainsKey(key))
                        m_Dico[skill][key] = new TOrderTreeSkill(getI18NValue, isArcadeMode, skill, key, null, false);
                    return m_Dico[skill][key];
                }
            }
            return null;
        }

        /// <summary>
        /// Same key choice as CreateOrderTree, but it reads and fills m_DicoCancel and builds nodes
        /// with isCancel true.
        /// </summary>
        public static TOrderTree CreateOrderTreeCancel(IGetI18NValue getI18NValue, bool isArcadeMode, TSkill skill, TList<TOrderTree> alreadyRegisteredOrderTreeList)
        {
            foreach (string key in TStorageSingleton.GetSingleton().IsArcadeMode ? (
                TAbstractKeyboardManager.GetSingleton()).Shortcuts.GetUnitGroupKeys() : (
                TAbstractKeyboardManager.GetSingleton()).Shortcuts.GetSkillKeys())
            {

                bool already = false;
                for (int i = 0; i < alreadyRegisteredOrderTreeList.Count; i++)
                {
                    TOrderTree value = alreadyRegisteredOrderTreeList[i];
                    if (value.Key == key)
                    {
                        already = true;
                        break;
                    }
                }
                if (!already)
                {
                    if (!m_DicoCancel.ContainsKey(skill))
                        m_DicoCancel[skill] = new TDictionary<TString, TOrderTreeSkill>();
                    if (!(m_DicoCancel[skill]).ContainsKey(key))
                        m_DicoCancel[skill][key] = new TOrderTreeSkill(getI18NValue, isArcadeMode, skill, key, null, true);
                    return m_DicoCancel[skill][key];
                }
            }
            return null;
        }

        /// <summary>
        /// target is cleared first so it is set even when a cancel node short-circuits. Otherwise
        /// the skill's target type decides and may give a target.
        /// </summary>
        public override bool IsDirectExecution(TUnit unit, IRessourceLoader ressourceLoader, out TUnit target)
        {
            target = null;
            return m_IsCancel || Skill.TargetType.IsDirectExecution(unit, out target);
        }

        public override bool IsSkillOrIsArtifact
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Both the cursor image and its FX come from the skill's target type, whatever units or
        /// position are hovered.
        /// </summary>
        public override int GetMouseCursorIdVer(TKillableList<TUnit> orderGroup, TUnit targetUnit, TVector2D targetPosition, IRessourceLoader ressourceLoader, out int idFXVerOrZero)
        {
            idFXVerOrZero = Skill.TargetType.GetMouseFX();
            return Skill.TargetType.GetMousePointer();
        }

        public override bool IsAvailableForUnit(TUnit unit, IRessourceLoader ressourceLoader)
        {
            TList<TSkill> skills = unit.UnitType.SkillListOrNull(unit, false);
            // A cancel node ignores the skill list. It applies only when the unit's first order is
            // a skill order whose IntValue equals this skill's index in the unit type's skill
            // list.
            if (m_IsCancel)
            {
                return unit.FirstOrder != null && unit.FirstOrder.OrderType == TAIConst.OrderSkill && (unit.FirstOrder as TOrderWithAll).IntValue == unit.UnitType.FindIndexOfSkill(unit, Skill);
            }
            // A normal node needs the skill in the unit's current skill list, the skill's own
            // availability check, and an interruptible current order.
            return skills != null
                && skills.Contains(Skill)
                && Skill.IsAvailableForUnit(unit)
                && unit.CurrentOrderCanBeInterrupted();
        }

        public override int IconIdImageVer(TList<TUnit> unitList, IRessourceLoader ressourceLoader, out int backgroundIcon, out int targetTypeIcon)
        {
            backgroundIcon = Skill.BackgroundIcon;
            targetTypeIcon = Skill.TargetType.Icon();
            return Skill.Icon;
        }

        protected override bool VirtualSendOrder(ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition, EFormationType formationType, TView view, IRessourceLoader ressourceLoader, bool isFeedback)
        {
            if (m_IsCancel)
            {
                // All cancels go into one batched command, so the whole selection is sent in a
                // single request.
                TCommandWithLocalVariable command = new TCommandWithLocalVariable();
                command.List = new TList<TCommandAtomic>();
                foreach (TUnit unit in unitList)
                {
                    // Units not running this skill are skipped. The request is sent even if no
                    // unit qualified.
                    if (IsAvailableForUnit(unit, ressourceLoader))
                    {
                        TCommandKillOrder killOrder = new TCommandKillOrder();
                        killOrder.UnitId = unit.Id;
                        command.List.Add(killOrder);

                        // After the order is killed, the unit's position is set to where it
                        // already stands, with the master position flag set, so it stops there
                        // instead of keeping on moving.
                        TCommandSetMatrix cancelMouvement = new TCommandSetMatrix();
                        cancelMouvement.UnitId = unit.Id;
                        cancelMouvement.Position2D = unit.Position2D;
                        cancelMouvement.SetMasterPosition2D = true;
                        command.List.Add(cancelMouvement);
                    }
                }

                sendAIRequest.SendAIRequest(command);
                return true;
            }
            // A normal node hands the order to the skill's target type, which also gives the
            // return value.
            return Skill.TargetType.SendOrder(Skill, sendAIRequest, orderGroup, unitList, targetUnit, targetPosition);
        }

        public override bool IsEnableNow(TUnit unit, IRessourceLoader ressourceLoader, out double proportionWaitDone)
        {
            TList<TSkill> skills = unit.UnitType.SkillListOrNull(unit, false);
            if (m_IsCancel)
            {
                // A cancel node asks the skill's unit state whether it can be cancelled now. That
                // call also fills proportionWaitDone.
                return Skill.StateOfUnit.IsCancellableNow(unit, Skill, ressourceLoader, out proportionWaitDone);
            }
            if (skills != null
                && skills.Contains(Skill)
                && Skill.IsAvailableForUnit(unit))
            {
                double percentWait;
                // The usage check comes first in the && chain, so proportionWaitDone is always set
                // in this branch. percentWait from the running check is not used.
                return Skill.UsageType.IsEnableNow(unit, Skill, out proportionWaitDone)
                    && Skill.TargetType.IsEnabled(unit)
                    && !Skill.StateOfUnit.IsRunning(Skill, unit, out percentWait);
            }
            // No usable skill means the button is disabled and shows no wait progress.
            proportionWaitDone = 0;
            return false;
        }

        /// <summary>
        /// Two nodes match when they hold the same skill, whatever their key or cancel flag.
        /// </summary>
        public override bool IsSimilar(TOrderTree orderTree)
        {
            return orderTree is TOrderTreeSkill
                && (orderTree as TOrderTreeSkill).Skill == Skill;
        }
        #endregion
    }
}
