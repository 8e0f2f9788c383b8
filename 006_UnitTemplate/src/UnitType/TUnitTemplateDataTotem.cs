/*
 * Destroyable totems for multiplayer games, made of four parts. Editable template data
 * (appearance, ground polygon, shadow, icon, vision radius, minimap descriptor, skills) sits on
 * top of TUnitTemplateDataWithPV, and a generic unit type reads it, sets up a do-nothing state and
 * a skill state, and serves skills straight from the data's SkillList. A concrete totem type adds
 * the skill order and a brain. On the master, TBrainTotem looks at the unit's first order: a skill
 * order naming a specific-state skill in range leads to the skill state, and every other order is
 * killed, leaving the unit in do-nothing.
 */
namespace UnitTemplate.UnitType
{
    using System;

    using global::Common;
    using global::Common.CommandBase;
    using global::Common.Generic;
    using global::Common.Geom;
    using global::Common.Helper;
    using global::Common.Interface;
    using global::Common.Lib;
    using global::Common.ODX;
    using global::Common.Unit;
    using global::Common.World;

    using Message.Interface;
    using Message.Ressource;
    using Message.Unit;

    using UnitTemplate.Common;

    [ODXDoc(Name = "Totem", Tip = "Destroyable Totem, for multiplayer games.")]
    public class TUnitTemplateDataTotem : TUnitTemplateDataWithPV
    {
        #region Fields

        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Appearence")]
        [ODX]
        public TImageOrFX ImageOrFX;

        /// <summary>
        /// A polygon string that RetrieveGroundCollision parses and scales by DefaultSize.
        /// </summary>
        [ODXConstraintIsPolygonNotNull(Tip = "Ground occupation of unit.")]
        [ODX]
        public string GroundCollision;

        [ODX]
        [ODXConstraintIsBoolean(Tip = "Add automatic shadow under all these units?")]
        public bool AddAutomaticShadow;

        [ODXConstraintIsImage(Tip = "User interface icon for unit.")]
        [ODX]
        public int Icon;

        /// <summary>
        /// Editor bounds are 0 to 15; GetVisionRadius returns it unchanged.
        /// </summary>
        [ODX]
        [ODXConstraintIsDoubleBorne(Min = 0.0, Max = 15.0, Tip = "Only units within this radius can be seen, from center of unit.")]
        public double VisionRadius;

        [ODXConstraintIsObjectNullOrConstraintOK(Tip = "Minimap Descriptor")]
        [ODX]
        public TMinimapDescriptor MinimapDescriptor;

        [ODX]
        [ODXConstraintIsListNullOrConstraintOK(Tip = "Additional skills.")]
        public TList<TSkill> SkillList;
        #endregion Fields

        #region Methods

        protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            return new TUnitTemplateTotem(this, dicoFXToTimeInterval);
        }

        public override int GetIconImageVer(TUnit unit, IRessourceLoader ressourceLoader)
        {
            return Icon;
        }

        public override double GetVisionRadius()
        {
            return VisionRadius;
        }

        #endregion Methods
    }

    /// <summary>
    /// Generic over the data type so subclasses of the totem data can reuse this logic;
    /// TUnitTemplateTotem closes it over TUnitTemplateDataTotem.
    /// </summary>
    public class TUnitTemplateTotemTemplate<T> : TGenericUnitTypeFromTemplateWithPV<T> where T : TUnitTemplateDataTotem
    {
        #region Fields

        private TStateType m_StateDoNothing;
        private TStateType m_StateSkill;
        #endregion Fields

        #region Properties

        public TStateType StateDoNothing
        {
            get
            {
                return this.m_StateDoNothing;
            }
        }

        public TStateType StateSkill
        {
            get
            {
                return this.m_StateSkill;
            }
        }

        #endregion Properties

        #region Methods

        public TUnitTemplateTotemTemplate()
            : base()
        {
        }

        public TUnitTemplateTotemTemplate(T data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            : base(data, dicoFXToTimeInterval)
        {
        }

        public override EUnitTypeSelectionCategory SelectionCategory()
        {
            return EUnitTypeSelectionCategory.UnitBuilding;
        }

        public override bool HasGroundCollision()
        {
            return true;
        }

        public override void Init(IRessourceLoader ressourceLoader)
        {
            base.Init(ressourceLoader);

            IsAlwaysVisibleIfNeutral = true;
            IsAlwaysVisibleIfNotNeutral = true;
            IsOnMinimap = true;

            TODX odx = TODX.GetSingleton();

            AddOrReUsePropertyBool(odx, "/Totem/IsTotem", false, "IsTotem");
            AddOrReUsePropertyString(odx, "/CommonProperty/VariableString", false, "VariableString");
            // State paths are built under the data's RootDatabaseName.
            this.m_StateDoNothing = this.AddState(odx, "Do Nothing", "Z", UnitTemplateData.RootDatabaseName + "/DoNothing", false);
            new UnitTemplate.StateType.TStateTypeBuilderDoNothing(false, true).Build(this.m_StateDoNothing);
            this.m_StateSkill = this.AddState(odx, "Skill", "K", UnitTemplateData.RootDatabaseName + "/Skill", true);
            // Built with the resource loader passed to Init; TBrainTotem moves the unit here when
            // a skill order is in range.
            new UnitTemplate.StateType.TStateTypeBuilderSkill(ressourceLoader).Build(this.m_StateSkill);
        }

        public override void InitOnMaster()
        {
        }

        public override TPolygon2D RetrieveGroundCollision(TUnit unitNotToUseExceptForPolygon, out bool isGroundBlockedForLightUnit, out bool isStaticGroundOccupation)
        {
            // The totem footprint is never static and always blocks light units.
            isStaticGroundOccupation = false;
            isGroundBlockedForLightUnit = true;

            if (TPolygon2D.IsStringAPolygon(UnitTemplateData.GroundCollision))
            {
                TPolygon2D tmp = TPolygon2D.ConvertStringToPolygon(UnitTemplateData.GroundCollision);

                // The parsed polygon is scaled by DefaultSize; a string that is not a polygon
                // gives null, so there is no ground shape.
                return (tmp.Scale(UnitTemplateData.DefaultSize));
            }
            else
                return null;
        }

        public override TPolygon2D_F RetrieveVisionBlockedPolygon(TUnit unit, out bool isVisionFullyBlocked)
        {
            isVisionFullyBlocked = false;
            return null;
        }

        public override TList<TSkill> SkillListOrNull(TUnit unit, bool includeLevel0)
        {
            // The unit and includeLevel0 are ignored: every totem of this data shares one list,
            // which may be null.
            return UnitTemplateData.SkillList;
        }

        public override TSkill FindSkillOrNull(TUnit unit, int skillIndex)
        {
            // Guards against a null list and out-of-range indices: with 3 skills, index 2 returns
            // the third skill, while -1 or 3 return null.
            if (UnitTemplateData.SkillList != null && skillIndex >= 0 && skillIndex < UnitTemplateData.SkillList.Count)
            {
                return UnitTemplateData.SkillList[skillIndex];
            }
            else
            {
                return null;
            }
        }

        public override int FindIndexOfSkill(TUnit unit, TSkill skill)
        {
            return UnitTemplateData.SkillList.IndexOf(skill);
        }

        #endregion Methods
    }

    public class TUnitTemplateTotem : TUnitTemplateTotemTemplate<TUnitTemplateDataTotem>
    {
        #region Methods

        public TUnitTemplateTotem()
            : base()
        {
        }

        public TUnitTemplateTotem(TUnitTemplateDataTotem data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            : base(data, dicoFXToTimeInterval)
        {
        }

        public override void InitOnMaster()
        {
            // Only the concrete totem gets a brain on the master; the generic base leaves
            // InitOnMaster empty.
            this.Brain = new TBrainTotem();
        }

        public override TList<TOrderType> AllowedOrderTypeList()
        {
            TList<TOrderType> result = base.AllowedOrderTypeList();
            // Adds the skill order to the base list so skill orders are accepted for totems.
            result.Add(TAIConst.OrderSkill);
            return result;
        }

        #endregion Methods
    }

    public class TBrainTotem : TBrain
    {
        #region Methods

        public TBrainTotem()
            : base()
        {
        }

        /// <summary>
        /// Picks the next state from the first order and kills any order it does not carry out.
        /// </summary>
        protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
        {
            TUnitTemplateTotem myself = unit.UnitType as TUnitTemplateTotem;

            if (unit.FirstOrder != null && unit.FirstOrder.OrderType == TAIConst.OrderSkill)
            {
                TOrderWithAll order = unit.FirstOrder as TOrderWithAll;
                // order.IntValue is the skill index; an index outside SkillList yields null from
                // FindSkillOrNull.
                TSkill skill = unit.UnitType.FindSkillOrNull(unit, order.IntValue);

                if (skill.StateOfUnit.IsSpecificState)
                {
                    // Strict comparison: with RangeToTarget 5, a target 6 away kills the order and
                    // idles, while one exactly 5 away starts the skill.
                    if (skill.TargetType.IsRangeNecessary && THelperGeom.Distance2D(unit.Position2D, skill.CurrentTargetPosition(unit, order)) > skill.TargetType.RangeToTarget)
                    {
                        unit.FirstOrder.Kill();
                        stateParam = null;
                        return myself.StateDoNothing;
                    }
                    else
                    {
                        // The skill state receives the order's target unit, skill index and
                        // destination.
                        stateParam = new TStateParamAll(order.UnitValue, order.IntValue, order.Destination);
                        return myself.StateSkill;
                    }
                }
                else
                {
                    // A skill whose state is not a specific state cannot run from this brain, so
                    // the order is dropped.
                    unit.FirstOrder.Kill();
                    stateParam = null;
                    return myself.StateDoNothing;
                }
            }
            else
            {
                // Non-skill orders are dropped as well; with no order the totem just idles.
                if (unit.FirstOrder != null)
                    unit.FirstOrder.Kill();

                stateParam = null;
                return myself.StateDoNothing;
            }
        }

        #endregion Methods
    }
}
