/*
 * Configures and runs the unit type for a player avatar. Its per-unit data (equipment,
 * characteristics, mana, identifiers) lives in unit properties that Init registers and that are
 * read back through FindProperty. Init must run before any other member: it registers those
 * properties, builds the default melee weapon and armor, and creates the state types that the
 * recovery predicates and scanner callbacks compare by reference. Combat values are built up from
 * equipment, then characteristics, skills and charms. GetWeapon and SkillListOrNull cache their
 * results per frame, while agility, armor and damage are recomputed on every call. On the master,
 * changes to equipment, characteristics and XP are sent out as asynchronous messages keyed by
 * avatar or game id.
 */
namespace UnitTemplate.UnitType
{
    using System;
    using System.Linq;

    using Message.Ressource;
    using Message.Interface;
    using Message.Unit;

    using global::Common;
    using global::Common.Generic;
    using global::Common.Geom;
    using global::Common.Unit;
    using global::Common.Avatar;
    using global::Common.CommandIA;
    using global::Common.Filter;

    using UnitTemplate.Common;
    using UnitTemplate.StateType;
    using global::Common.ODX;
    using global::Common.Interface;
    using Message.Helper;
    using global::Common.CommandBase;
    using Message.Avatar;
    using global::Common.Protocol;
    using Message.Game;
    using global::Common.Helper;

    /// <summary>
    /// One instance serves many units, each reaching it through its UnitType. Per-unit data is
    /// therefore kept in unit properties or in world-held cache objects, and the fields here hold
    /// only template-wide objects built in Init or in the constructors.
    /// </summary>
    public class TUnitTemplateAvatar : TGenericUnitTypeFromTemplateWithPV<TUnitTemplateDataAvatar>,
        IGetWeapon,
        IGetShootDuration,
        IGetInitialCaracteristics
    {
        /// <summary>
        /// State types are created once in Init. Life and mana recovery and the scanner callbacks
        /// decide by comparing a unit's current StateType against these references, so they must
        /// stay the same objects after Init.
        /// </summary>
        private TStateType m_StateDoNothing;
        public TStateType StateDoNothing
        {
            get { return m_StateDoNothing; }
        }

        private TStateType m_StateMove;
        public TStateType StateMove
        {
            get { return m_StateMove; }
        }

        private TStateType m_StatePuppet;
        public TStateType StatePuppet
        {
            get { return m_StatePuppet; }
        }

        private TStateType m_StateRooted;
        public TStateType StateRooted
        {
            get { return m_StateRooted; }
        }

        private TStateType m_StateMesmerized;
        public TStateType StateMesmerized
        {
            get { return m_StateMesmerized; }
        }

        private TStateType m_StateMoveAndAttack;
        public TStateType StateMoveAndAttack
        {
            get { return m_StateMoveAndAttack; }
        }

        private TStateType m_StateMoveToAttack;
        public TStateType StateMoveToAttack
        {
            get { return m_StateMoveToAttack; }
        }

        private TStateType m_StateShoot;
        public TStateType StateShoot
        {
            get { return m_StateShoot; }
        }

        private TStateType m_StateShootRooted;
        public TStateType StateShootRooted
        {
            get { return m_StateShootRooted; }
        }

        private TStateType m_StateUseArtifact;
        public TStateType StateUseArtifact
        {
            get { return m_StateUseArtifact; }
        }

        private TStateType m_StateUseArtifactRooted;
        public TStateType StateUseArtifactRooted
        {
            get { return m_StateUseArtifactRooted; }
        }

        private TStateType m_StateSkill;
        public TStateType StateSkill
        {
            get { return m_StateSkill; }
        }

        private TStateType m_StateSkillRooted;
        public TStateType StateSkillRooted
        {
            get { return m_StateSkillRooted; }
        }

        /// <summary>
        /// Fallback weapon used when the equipment provides none: melee, damage 1, radius 1. Its
        /// ShootRadius also gives the range passed to the three move state builders in Init.
        /// </summary>
        private TWeapon_Melee m_DefaultWeapon;
        /// <summary>
        /// Fallback armor with zero damage reduction. CurrentArmor uses it when the equipment gives
        /// no armor, so armor handling always has an object to work on.
        /// </summary>
        private TArmorConstant m_DefaultArmor;

        /// <summary>
        /// Filter handed to the friend scan when the current weapon heals. Both constructors build
        /// it, so it exists before any scanner callback runs.
        /// </summary>
        private TUnitFilterInjured m_UnitFilterInjured;

        /// <summary>
        /// Used when the type is built without template data; the other constructor passes the data
        /// and the FX timing table to the base.
        /// </summary>
        public TUnitTemplateAvatar()
        {
            m_UnitFilterInjured = new TUnitFilterInjured(true);
        }

        public TUnitTemplateAvatar(TUnitTemplateDataAvatar data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            : base(data, dicoFXToTimeInterval)
        {
            m_UnitFilterInjured = new TUnitFilterInjured(true);
        }

        /// <summary>
        /// Each accessor below looks up the property type registered in Init by its
        /// EUnitTemplatePropertyType slot. Pairing one with unit.FindProperty gives that unit's
        /// value, so the accessors are only meaningful after Init has run.
        /// </summary>
        public TPropertyTypeObject PropertyTypeEquipment
        {
            get { return GetPropertyObject((int)EUnitTemplatePropertyType.Equipment); }
        }

        public TPropertyTypeDouble PropertyTypeDateEndRoot
        {
            get { return GetPropertyDouble((int)EUnitTemplatePropertyType.DateEndRoot); }
        }

        public TPropertyTypeDouble PropertyTypeDateEndMez
        {
            get { return GetPropertyDouble((int)EUnitTemplatePropertyType.DateEndMez); }
        }

        public TPropertyTypeObject PropertyTypeCaracteristics
        {
            get { return GetPropertyObject((int)EUnitTemplatePropertyType.Caracteristics); }
        }

        /// <summary>
        /// An IdAvatar of 0 stops the equipment and characteristics messages sent further down.
        /// </summary>
        public TPropertyTypeInt PropertyTypeIdAvatar
        {
            get { return GetPropertyInt((int)EUnitTemplatePropertyType.IdAvatar); }
        }

        /// <summary>
        /// IdGame must be positive for kill XP to be reported in OnXPWon.
        /// </summary>
        public TPropertyTypeInt PropertyTypeIdGame
        {
            get { return GetPropertyInt((int)EUnitTemplatePropertyType.IdGame); }
        }

        /// <summary>
        /// IsTest set to true blocks every outgoing avatar message in this class.
        /// </summary>
        public TPropertyTypeBool PropertyTypeIsTest
        {
            get { return GetPropertyBool((int)EUnitTemplatePropertyType.IsTest); }
        }

        public TPropertyTypeInt PropertyTypeXP
        {
            get { return GetPropertyInt((int)EUnitTemplatePropertyType.XP); }
        }

        public TPropertyTypeInt PropertyTypePVBase
        {
            get { return GetPropertyInt((int)EUnitTemplatePropertyType.PVBase); }
        }

        public TPropertyTypeInt PropertyTypeMana
        {
            get { return GetPropertyInt((int)EUnitTemplatePropertyType.Mana); }
        }

        public TPropertyTypeInt PropertyTypeManaMax
        {
            get { return GetPropertyInt((int)EUnitTemplatePropertyType.ManaMax); }
        }

        public TPropertyTypeInt PropertyTypeManaBase
        {
            get { return GetPropertyInt((int)EUnitTemplatePropertyType.ManaBase); }
        }

        public TPropertyTypeString PropertyTypeVariableString
        {
            get { return GetPropertyString((int)EUnitTemplatePropertyType.VariableString); }
        }

        public TPropertyTypeObject PropertyTypeStaticInfo
        {
            get { return GetPropertyObject((int)EUnitTemplatePropertyType.StaticInfo); }
        }

        public TPropertyTypeUnit PropertyTypeLastTargettedUnit
        {
            get { return GetPropertyUnit((int)EUnitTemplatePropertyType.LastTargettedUnit); }
        }

        public override bool IsAvatar()
        {
            return true;
        }

        /// <summary>
        /// Hands out the template's bonus and skill array, which may be null. Init, SkillListOrNull
        /// and KillAndRelaunchBonusCharms_IFN all skip their skill work in that case.
        /// </summary>
        public override bool IsAvatar(out TBonusAndSkillArray bonusAndSkillArray)
        {
            bonusAndSkillArray = UnitTemplateData.BonusAndSkillArray;
            return true;
        }

        public override bool IsActive()
        {
            return true;
        }

        /// <summary>
        /// After the base setup, Mana and ManaMax are both set from the template's Mana, so a new
        /// unit starts with a full bar; e.g. Mana 50 gives 50/50.
        /// </summary>
        protected override void InitPVAndMana(TUnit unit)
        {
            base.InitPVAndMana(unit);

            int mana = UnitTemplateData.Mana;

            (unit.FindProperty(this.PropertyTypeMana) as TPropertyInt).IntValue = mana;
            (unit.FindProperty(this.PropertyTypeManaMax) as TPropertyInt).IntValue = mana;
        }

        /// <summary>
        /// Order matters here. The base registers its own properties first, and the callbacks are
        /// attached as each property type is registered. The default weapon is built before the
        /// move states because their builders read its ShootRadius.
        /// </summary>
        public override void Init(IRessourceLoader ressourceLoader)
        {
            base.Init(ressourceLoader);

            this.IsOnMinimap = true;

            TODX odx = TODX.GetSingleton();

            TPropertyTypeObject propertyTypeEquipment = AddOrReUsePropertyObject(odx, "/Avatar/Equipment", false, "Equipment", typeof(TEquipment));
            // Equipment changes on any unit of this type call OnEquipmentChanged, which sends the
            // new equipment out on the master.
            propertyTypeEquipment.OnPropertyChanged = OnEquipmentChanged;

            TPropertyTypeDouble propertyTypeDateEndRoot = AddOrReUsePropertyDouble(odx, "/CommonProperty/DateEndRoot", false, "DateEndRoot");
            // A change to DateEndRoot calls the inherited LaunchRootFX_IFN.
            propertyTypeDateEndRoot.OnPropertyChanged = this.LaunchRootFX_IFN;

            AddOrReUsePropertyDouble(odx, "/CommonProperty/DateEndMez", false, "DateEndMez");

            TPropertyTypeObject propertyTypeCaracteristics = AddOrReUsePropertyObject(odx, "/Avatar/Caracteristics", false, "Caracteristics", typeof(TCaracteristics));
            // Characteristics changes call OnCaracteristicsChanged, which both sends them out and
            // rebuilds the characteristic-based charms.
            propertyTypeCaracteristics.OnPropertyChanged = OnCaracteristicsChanged;

            AddOrReUsePropertyInt(odx, "/Avatar/IdAvatar", false, "IdAvatar");
            AddOrReUsePropertyInt(odx, "/Avatar/IdGame", false, "IdGame");
            AddOrReUsePropertyBool(odx, "/Avatar/IsTest", false, "IsTest");
            AddOrReUsePropertyInt(odx, "/Avatar/XP", false, "XP");

            AddOrReUsePropertyInt(odx, "/CommonProperty/PVBase", false, "Base Life Points");
            AddOrReUsePropertyInt(odx, "/CommonProperty/Mana", false, "Mana");
            AddOrReUsePropertyInt(odx, "/CommonProperty/ManaMax", false, "Max Mana");
            AddOrReUsePropertyInt(odx, "/CommonProperty/ManaBase", false, "Base Mana");
            AddOrReUsePropertyDouble(odx, "/CommonProperty/DateEndInvulnerability", false, "DateEndInvulnerability");

            AddOrReUsePropertyString(odx, "/CommonProperty/VariableString", false, "VariableString");

            AddOrReUsePropertyObject(odx, "/Avatar/StaticInfo", false, "StaticInfo", typeof(TAvatarStaticInfo));

            AddOrReUsePropertyUnit(odx, "/Avatar/LastTargettedUnit", false, "LastTargettedUnit");

            // Fallback weapon setup: do-nothing FX, direct shots, damage 1 and radius 1. The
            // graphic and XP categories come from template data, so FX choice and XP handling
            // still work for an avatar with no equipped weapon.
            m_DefaultWeapon = new TWeapon_Melee();

            m_DefaultWeapon.HitFX = TFXConst.DoNothing;
            m_DefaultWeapon.FailFX = TFXConst.DoNothing;
            m_DefaultWeapon.IsShootNotDirect = false;

            m_DefaultWeapon.Damage = 1;
            m_DefaultWeapon.ShootRadius = 1;
            m_DefaultWeapon.ImpactLocation = new TWeaponImpactLocationTrajectoryIntersection();

            m_DefaultWeapon.GraphicCategory = UnitTemplateData.DefaultWeaponGraphicCategory;
            m_DefaultWeapon.XPCategory = UnitTemplateData.DefaultWeaponXPCategory;

            m_DefaultArmor = new TArmorConstant();
            m_DefaultArmor.DamageReduction = 0;

            // Each AddState registers a state under RootDatabaseName plus a suffix, then a builder
            // fills it in. The rooted shoot, artifact and skill states reuse the same builders as
            // their free versions.
            m_StateDoNothing = AddState(odx, "Do Nothing", "Z", UnitTemplateData.RootDatabaseName + "/DoNothing", false);
            new TStateTypeBuilderDoNothing().Build(m_StateDoNothing);

            m_StateMove = AddState(odx, "Move", "M", UnitTemplateData.RootDatabaseName + "/Move", false);
            // Plain Move passes no scanner callback, while MoveAndAttack and MoveToAttack pass the
            // two ShouldThinkIfScannerChange methods below. All three take the default weapon
            // radius, read once here as a number.
            new TStateTypeBuilderMove(null, m_DefaultWeapon.ShootRadius).Build(m_StateMove);

            m_StateMoveAndAttack = AddState(odx, "MoveAndAttack", "MA", UnitTemplateData.RootDatabaseName + "/MoveAndAttack", false);
            new TStateTypeBuilderMove(this.ShouldThinkIfScannerChange_MoveAndAttack, m_DefaultWeapon.ShootRadius).Build(m_StateMoveAndAttack);

            m_StateMoveToAttack = AddState(odx, "MoveToAttack", "A", UnitTemplateData.RootDatabaseName + "/MoveToAttack", false);
            new TStateTypeBuilderMove(this.ShouldThinkIfScannerChange_MoveToAttack, m_DefaultWeapon.ShootRadius).Build(m_StateMoveToAttack);

            m_StateShoot = AddState(odx, "Shoot", "S", UnitTemplateData.RootDatabaseName + "/Shoot", true);
            // The shoot builders receive this type for both arguments; it implements IGetWeapon
            // and IGetShootDuration.
            new TStateTypeBuilderShoot(this, this).Build(m_StateShoot);

            m_StatePuppet = AddState(odx, "Puppet", "P", UnitTemplateData.RootDatabaseName + "/Puppet", false);
            new TStateTypeBuilderPuppet().Build(m_StatePuppet);

            m_StateRooted = AddState(odx, "Rooted", "R", UnitTemplateData.RootDatabaseName + "/Rooted", false);
            // Rooted is built exactly like Do Nothing.
            new TStateTypeBuilderDoNothing().Build(m_StateRooted);
            
            m_StateMesmerized = AddState(odx, "Mesmerized", "Mz", UnitTemplateData.RootDatabaseName + "/Mesmerized", false);
            // Mesmerized uses the do-nothing builder with false, unlike Do Nothing and Rooted,
            // which use the argument-less form.
            new TStateTypeBuilderDoNothing(false).Build(m_StateMesmerized);

            m_StateShootRooted = AddState(odx, "ShootRooted", "Sr", UnitTemplateData.RootDatabaseName + "/ShootRooted", true);
	        new TStateTypeBuilderShoot(this, this).Build(m_StateShootRooted);

            m_StateUseArtifact = AddState(odx, "Use", "U", UnitTemplateData.RootDatabaseName + "/Use", true);
            new TStateTypeBuilderUseArtifact(this, true, ressourceLoader).Build(m_StateUseArtifact);

            m_StateUseArtifactRooted = AddState(odx, "UseRooted", "Ur", UnitTemplateData.RootDatabaseName + "/UseRooted", true);
            new TStateTypeBuilderUseArtifact(this, true, ressourceLoader).Build(m_StateUseArtifactRooted);
	
            m_StateSkill = AddState(odx, "Skill", "K", UnitTemplateData.RootDatabaseName + "/Skill", false);
            new TStateTypeBuilderSkill(ressourceLoader).Build(m_StateSkill);

            m_StateSkillRooted = AddState(odx, "SkillRooted", "Kr", UnitTemplateData.RootDatabaseName + "/SkillRooted", false);
            new TStateTypeBuilderSkill(ressourceLoader).Build(m_StateSkillRooted);
	
            // Charm types found anywhere inside the bonus and skill array are registered in the
            // ODX database as RootDatabaseName + "/Charm" + a running index, in DeepExplore order.
            // For example, the first two become …/Charm0 and …/Charm1; other objects are skipped.
            if (UnitTemplateData.BonusAndSkillArray != null)
            {
                int iCharm = 0;
                TODXExplorer odxExplorer = new TODXExplorer();
		        foreach(TSuper obj in odxExplorer.DeepExplore(UnitTemplateData.BonusAndSkillArray))
                {
                    if (obj is TCharmType)
                    {
                        TCharmType charm = obj as TCharmType;
                        odx.ODXDatabase.AddObject(UnitTemplateData.RootDatabaseName + "/Charm" + iCharm, charm);
                        iCharm++;
                    }
                }	
            }
        }

        /// <summary>
        /// Runs on the master only, giving each unit of this type an avatar brain there.
        /// </summary>
        public override void InitOnMaster()
        {
            this.Brain = new TBrainAvatar();
        }

        /// <summary>
        /// Scanner callback for MoveAndAttack: returns true when a target is found within the
        /// reaction radius. Units in either shooting state return false at once, so scanner changes
        /// do not trigger a new decision while shooting.
        /// </summary>
        private bool ShouldThinkIfScannerChange_MoveAndAttack(TUnit unit)
        {
            TUnitTemplateAvatar unitType = unit.UnitType as TUnitTemplateAvatar;

            if ((unit.State.StateType == unitType.StateShoot) || (unit.State.StateType == unitType.StateShootRooted))
            {
                return false;
            }

            TUnit targetUnitFromScanner_Unique;
            TUnit targetUnitFromScanner_Random;

            // Whether to heal is decided from the equipped weapon before characteristics are
            // applied, while the enemy scan below uses the final weapon from GetWeapon.
            TWeapon weaponToUse = CurrentWeaponBeforeAvatarCaracteristics(unit);

            if (weaponToUse.IsHealingWeapon)
            {
                // A healing weapon looks for injured friends within ReactionRadius using the
                // injured filter; ShouldScanFriendUnits returning true keeps friends in the scan.
                unit.Scanner.BestFriendTargetFromScanner(
                    unit,
                    this.m_UnitFilterInjured,
                    weaponToUse.IsShootNotDirect,
                    unitType.UnitTemplateData.ReactionRadius,
                    out targetUnitFromScanner_Unique,
                    out targetUnitFromScanner_Random);
            }
            else
            {
                unit.Scanner.BestEnemyTargetFromScanner(
                    unit,
                    this.GetWeapon(unit),
                    unitType.UnitTemplateData.ReactionRadius,
                    out targetUnitFromScanner_Unique,
                    out targetUnitFromScanner_Random);
            }

            // Either a unique or a random candidate is enough to return true; the targets
            // themselves are discarded here.
            if (targetUnitFromScanner_Unique != null)
            {
                return true;
            }

            if (targetUnitFromScanner_Random != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scanner callback for MoveToAttack. When the first order names a target unit, it returns
        /// true only if the unit has a scanner and can shoot that target with its final weapon.
        /// With no order, or an order without a unit, it returns true.
        /// </summary>
        private bool ShouldThinkIfScannerChange_MoveToAttack(TUnit unit)
        {
            TUnitTemplateAvatar unitType = unit.UnitType as TUnitTemplateAvatar;

            if ((unit.FirstOrder != null) &&
                (unit.FirstOrder is TOrderWithUnit) &&
                ((unit.FirstOrder as TOrderWithUnit).UnitValue != null))
            {
                TUnit unitTarget = (unit.FirstOrder as TOrderWithUnit).UnitValue;

                if (unitTarget != null)
                {
                    if (unit.Scanner != null)
                    {
                        if (unit.Scanner.CanShootAt(unit, unitTarget, GetWeapon(unit)))
                        {
                            return true;
                        }
                    }

                    return false;
                }
                else
                {
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// The min radius comes from the final weapon, but the max radius comes from the equipment,
        /// not the weapon. In multiplayer worlds the max is raised to at least
        /// TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER, so an equipment max below that floor returns the
        /// floor. A null weapon yields 0 for both.
        /// </summary>
        public override double RetrieveMaxShootRadius(TUnit unit, out double minShootRadiusOrZero)
        {
            TWeapon weapon = GetWeapon(unit);

            if (weapon != null)
            {
                minShootRadiusOrZero = weapon.MinShootRadius;

                TEquipment equipment = GetEquipment(unit);

                double maxShootRadius = equipment.MaxShootRadius(RessourceLoader);

                if (unit.World.IsMultiPlayer)
                {
                    maxShootRadius = System.Math.Max(maxShootRadius, TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER);
                }

                return maxShootRadius;
            }
            else
            {
                minShootRadiusOrZero = 0;
                return 0;
            }
        }

        /// <summary>
        /// Starts from the template vision radius; obstacles always block sight for avatars.
        /// </summary>
        public override double RetrieveVisionRadius(TUnit unit, out bool isStopByObstacles)
        {
            TUnitTemplateData unitTemplateData = this.GetUnitTemplateData();
            double visionRadius = unitTemplateData.GetVisionRadius();

            isStopByObstacles = true;

            GetEquipment_IFP(unit);

            // In darkness, vision is capped at darkness level plus the unit's light charm bonus,
            // and the cap is not allowed under 2. E.g. vision 10, darkness 3 and bonus 1 give 4;
            // darkness 1 and bonus 0 give 1, raised to 2. A base vision already below the cap is
            // kept as is, even under 2.
            if (unit.World.WorldData.DarknessLevel > 0)
            {
                double bonusCharmLight = TCharmTypeLight.GetCharmLightBonus(unit);

                if (visionRadius > (unit.World.WorldData.DarknessLevel + bonusCharmLight))
                {
                    visionRadius = unit.World.WorldData.DarknessLevel + bonusCharmLight;

                    if (visionRadius < 2) // Let an avatar see when it's really noir
                    {
                        visionRadius = 2;
                    }
                }
            }

            return visionRadius;
        }

        /// <summary>
        /// Avatars always take part in ground collision, using the square built in
        /// RetrieveGroundCollision.
        /// </summary>
        public override bool HasGroundCollision()
        {
            return true;
        }

        /// <summary>
        /// The ground footprint is a closed, axis-aligned square centred on the unit, with side
        /// twice RetrieveRadius; e.g. radius 0.5 gives corners at (±0.5, ±0.5). The unit argument
        /// is not read, and the occupation is reported as non-static and as blocking light units.
        /// </summary>
        public override TPolygon2D RetrieveGroundCollision(TUnit unitNotToUseExceptForPolygon, out bool isGroundBlockedForLightUnit, out bool isStaticGroundOccupation)
        {
            isStaticGroundOccupation = false;

            double radius = RetrieveRadius();

            TPolygon2D polygon = new TPolygon2D();

            polygon.AddPoint(new TVector2D(-radius, -radius));
            polygon.AddPoint(new TVector2D(-radius, radius));
            polygon.AddPoint(new TVector2D(radius, radius));
            polygon.AddPoint(new TVector2D(radius, -radius));

            polygon.SetOpen(false);

            isGroundBlockedForLightUnit = true;

            return polygon;
        }

        /// <summary>
        /// Runs after a unit is created on the master. AfterLoadUnitOnMaster repeats the same
        /// steps, so created and loaded units end with the same base values and recovery commands.
        /// </summary>
        protected override void AfterCreateUnitOnMaster(TUnit unit)
        {
            base.AfterCreateUnitOnMaster(unit);

            // PVBase takes the template LifePoints rounded to an int. Math.Round sends halves to
            // the even neighbour: 99.5 gives 100, 98.5 gives 98.
            int mana = Convert.ToInt32(Math.Round(UnitTemplateData.LifePoints));

            (unit.FindProperty(this.PropertyTypePVBase) as TPropertyInt).IntValue = mana;
            (unit.FindProperty(this.PropertyTypeManaBase) as TPropertyInt).IntValue = UnitTemplateData.Mana;

            // Life recovery is only started for a positive percent per minute, with DoLifeRecovery
            // passed to the command as its condition.
            if (UnitTemplateData.LifePointRecoveryPercentPerMinute > 0)
            {
                unit.LaunchCommand(
                    new TCommandPeriodicLifeRecovery(
                        UnitTemplateData.LifePointRecoveryPercentPerMinute,
                        this.DoLifeRecovery));
            }

            // Do mana recovery even in arcaded mode, np.
            unit.LaunchCommand(new TCommandPeriodicManaRecovery(this.DoManaRecovery));
        }

        /// <summary>
        /// True only when the unit has a state and it is idle or one of the three move states.
        /// Shooting, skills, artifact use, rooted, mesmerized and puppet states all fail this
        /// check.
        /// </summary>
        private bool DoLifeRecovery(TUnit unit)
        {
            return (unit.State != null) &&
                (unit.State.StateType == m_StateDoNothing ||
                unit.State.StateType == m_StateMove ||
                unit.State.StateType == m_StateMoveAndAttack ||
                unit.State.StateType == m_StateMoveToAttack);
        }

        /// <summary>
        /// Same state rule as DoLifeRecovery, except that arcade worlds accept every state.
        /// </summary>
        private bool DoManaRecovery(TUnit unit)
        {
            if (unit.World.IsArcadeMode)
            {
                return true;
            }

            return (unit.State != null) &&
                (unit.State.StateType == m_StateDoNothing ||
                unit.State.StateType == m_StateMove ||
                unit.State.StateType == m_StateMoveAndAttack ||
                unit.State.StateType == m_StateMoveToAttack);
        }

        protected override void AfterLoadUnitOnMaster(TUnit unit)
        {
            base.AfterLoadUnitOnMaster(unit);

            // Same rounding as on creation; e.g. LifePoints 120.4 gives PVBase 120.
            int mana = Convert.ToInt32(Math.Round(UnitTemplateData.LifePoints));

            (unit.FindProperty(this.PropertyTypePVBase) as TPropertyInt).IntValue = mana;
            (unit.FindProperty(this.PropertyTypeManaBase) as TPropertyInt).IntValue = UnitTemplateData.Mana;

            // Loaded units get the same life and mana recovery commands as newly created ones.
            if (UnitTemplateData.LifePointRecoveryPercentPerMinute > 0)
            {
                unit.LaunchCommand(
                    new TCommandPeriodicLifeRecovery(
                        UnitTemplateData.LifePointRecoveryPercentPerMinute,
                        this.DoLifeRecovery));
            }

            // Do mana recovery even in arcaded mode, np.
            unit.LaunchCommand(new TCommandPeriodicManaRecovery(this.DoManaRecovery));
        }

        protected override void AfterLoadUnitOnSlave(TUnit unit)
        {
            base.AfterLoadUnitOnSlave(unit);
        }

        protected override void OnKillUnitOnMaster(TUnit unit)
        {
            base.OnKillUnitOnMaster(unit);
        }

        protected override void OnKillUnitOnSlave(TUnit unit)
        {
            base.OnKillUnitOnSlave(unit);
        }

        public override void OnPeopleChange(TUnit unit, TPeople oldPeople, TPeople newPeople)
        {
            base.OnPeopleChange(unit, oldPeople, newPeople);
        }

        /// <summary>
        /// Extends the base list with nine avatar orders: moving, move-and-attack, attacking a unit
        /// once or repeatedly, holding or guarding position, artifact use, skills and using a unit.
        /// </summary>
        public override TList<TOrderType> AllowedOrderTypeList()
        {
            TList<TOrderType> orderTypeList = base.AllowedOrderTypeList();

            orderTypeList.Add(TAIConst.OrderMoveWithDestination);
            orderTypeList.Add(TAIConst.OrderMoveAndAttackWithDestination);
            orderTypeList.Add(TAIConst.OrderAttackUnit);
            orderTypeList.Add(TAIConst.OrderAttackUnitOnce);
            orderTypeList.Add(TAIConst.OrderHoldPosition);
            orderTypeList.Add(TAIConst.OrderGuardPosition);
            orderTypeList.Add(TAIConst.OrderUseArtifactOnUnit);
            orderTypeList.Add(TAIConst.OrderSkill);
            orderTypeList.Add(TAIConst.OrderUseUnit);

            return orderTypeList;
        }

        public override int RetrieveOnNewOrderFXFeedbackCommand_OrZero()
        {
            return UnitTemplateData.OrderFeedbackFX;
        }

        /// <summary>
        /// With a unit, agility is the template value after dexterity charms for the final weapon's
        /// XP category, plus characteristics agility, plus the equipment bonus. E.g. 10 raised to
        /// 12 by a charm, then +3 and +2, gives 17. Without a unit, only the template value is
        /// returned.
        /// </summary>
        public override int RetrieveAgilityOrMinusOne(TUnit unitOrNull)
        {
            if (unitOrNull != null)
            {
                // The weapon is fetched through the unit's own UnitType cast to IGetWeapon.
                TWeapon weapon = (unitOrNull.UnitType as IGetWeapon).GetWeapon(unitOrNull);

                int agility =
                    TCharmTypeDexterityBonus.ApplyCharmDexterityBonus(
                        UnitTemplateData.Agility,
                        unitOrNull,
                        weapon.XPCategory) +
                    this.GetCaracteristics(unitOrNull).Agility +
                    this.GetEquipment(unitOrNull).BonusAgility(RessourceLoader);

                return agility;
            }
            else
            {
                return UnitTemplateData.Agility;
            }
        }

        /// <summary>
        /// For a live unit, adds mana as a current/max proportion, total agility and armor details.
        /// It also adds the final weapon's figures scaled by the damage charm multiplier, filed
        /// under the key of the weapon's XP category.
        /// </summary>
        public override TDynamicInfo GetDynamicInfo(TUnit unitOrNull)
        {
            TDynamicInfo dynamicInfo = base.GetDynamicInfo(unitOrNull);

            if (unitOrNull != null)
            {
                TDynamicInfoItemProportion dynamicInfoItemManaProportion =
                    new TDynamicInfoItemProportion(
                        ((Double)(((TUnit)unitOrNull).FindProperty(this.PropertyTypeMana) as TPropertyInt).IntValue),
                        ((Double)(((TUnit)unitOrNull).FindProperty(this.PropertyTypeManaMax) as TPropertyInt).IntValue));

                dynamicInfo.AddItem(TDynamicInfoKeyConst.Mana, dynamicInfoItemManaProportion);

                TCaracteristics caracteristics = GetCaracteristics(unitOrNull);

                TWeapon weapon = GetWeapon(unitOrNull);

                TDynamicInfoItemValue dynamicInfoItemAgilityValue = new TDynamicInfoItemValue(RetrieveAgilityOrMinusOne(unitOrNull));
                dynamicInfo.AddItem(TDynamicInfoKeyConst.Agility, dynamicInfoItemAgilityValue);

                if (CurrentArmor(unitOrNull) != null)
                {
                    THelperArmor.FillDynamicInfo(CurrentArmor(unitOrNull).CreateArmorSynthetic(), dynamicInfo);
                }

                double charmDamageMultiplicator = TCharmTypeDamageBonus.GetCharmDamageBonusMultiplicator(
                    unitOrNull,
                    weapon.XPCategory);

                TDynamicInfoItem dynamicInfoItemWeapon = weapon.GetDynamicInfo(charmDamageMultiplicator);

                dynamicInfo.AddItem(weapon.XPCategory.DynamicInfoKey(), dynamicInfoItemWeapon);
            }

            return dynamicInfo;
        }

        /// <summary>
        /// When the shooter is known, its current agility replaces the value passed in. The
        /// target's agility and the 0–99 roll then go to the base comparison.
        /// </summary>
        public override bool IsDamageDone(TUnit shooterOrNull, int shooterAgilityOrMinusOne, TUnit target, int randomIntBetweenZeroAnd99, ILog loggerOrNull)
        {
            if (shooterOrNull != null)
            {
                shooterAgilityOrMinusOne = shooterOrNull.UnitType.RetrieveAgilityOrMinusOne(shooterOrNull);
            }

            return
                IsDamageDone(shooterAgilityOrMinusOne, randomIntBetweenZeroAnd99, RetrieveAgilityOrMinusOne(target), loggerOrNull);
        }

        /// <summary>
        /// Adjusts damage for charms, dodge and armor, and every branch ends in the base
        /// ApplyDamageFrom, which fills damageDone.
        /// </summary>
        public override void ApplyDamageFrom(
            TUnit targetUnit,
            int damage,
            bool isCritical,
            TUnit shooterUnitOrNull,
            TWeapon weaponOrNull,
            TPeople shooterPeopleOrNull,
            int randomIntBetweenZeroAnd99,
            bool canBeAvoidedWithAgility,
            out int damageDone)
        {
            int shooterAgilityOrMinusOne = -1;
            
            if (weaponOrNull != null)
            {
                // The weapon stores agility plus one, with zero meaning none, so subtracting one
                // restores -1 for unknown: 0 gives -1, 11 gives 10. A known shooter unit overrides
                // this value inside IsDamageDone.
                shooterAgilityOrMinusOne = weaponOrNull.ShooterAgilityPlusOneOrZero - 1;
            }

            if ((shooterUnitOrNull != null) && (weaponOrNull != null))
            {
                // The damage charm multiplier applies only when both shooter and weapon are known.
                // The cast truncates toward zero: 7 × 1.5 = 10.5 gives 10, and -7 × 1.5 gives -10.
                damage = (int)(damage * TCharmTypeDamageBonus.GetCharmDamageBonusMultiplicator(
                    shooterUnitOrNull,
                    weaponOrNull.XPCategory));
            }

            // Damage goes through when it is negative, when agility cannot avoid it, or when the
            // dodge check lets it hit. The dodge check is only evaluated when the first two tests
            // fail, and the target's world serves as its logger.
            if ((damage < 0) ||                                                     // Healing weapon are never avoided
                (canBeAvoidedWithAgility == false) ||
                IsDamageDone(
                    shooterUnitOrNull,
                    shooterAgilityOrMinusOne,
                    targetUnit,
                    randomIntBetweenZeroAnd99,
                    targetUnit.World))
            {
                TArmor armorOrNull = CurrentArmor(targetUnit);

                if (armorOrNull != null)
                {
                    // Armor reduces the charm-adjusted damage with the weapon, which may be null,
                    // available to it.
                    TArmorSynthetic armorSynthetic = armorOrNull.CreateArmorSynthetic();

                    int damageReduced = armorSynthetic.ReduceDamage(damage, weaponOrNull);

                    // The log text is built inside a delegate, so formatting is left to the logger
                    // rather than done on every hit.
                    targetUnit.World.Log(
                       eLogLevel.eDebug,
                       delegate()
                       {
                           return string.Format(
                               "Damage after armor is {0}, armor is {1}",
                               damageReduced,
                               armorSynthetic.GetDebugString());
                       });

                    base.ApplyDamageFrom(
                        targetUnit,
                        damageReduced,
                        isCritical,
                        shooterUnitOrNull,
                        weaponOrNull,
                        shooterPeopleOrNull,
                        randomIntBetweenZeroAnd99,
                        canBeAvoidedWithAgility,
                        out damageDone);
                }
                else
                {
                    base.ApplyDamageFrom(
                        targetUnit,
                        damage,
                        isCritical,
                        shooterUnitOrNull,
                        weaponOrNull,
                        shooterPeopleOrNull,
                        randomIntBetweenZeroAnd99,
                        canBeAvoidedWithAgility,
                        out damageDone);
                }
            }
            else
            {
                // A dodged hit still reaches the base with zero damage, so the base still runs and
                // sets damageDone.
                base.ApplyDamageFrom(
                    targetUnit,
                    0,
                    isCritical,
                    shooterUnitOrNull,
                    weaponOrNull,
                    shooterPeopleOrNull,
                    randomIntBetweenZeroAnd99,
                    canBeAvoidedWithAgility,
                    out damageDone);
            }
        }

        /// <summary>
        /// Avatars always report 0 here.
        /// </summary>
        public override int RetrieveXP(TUnit unit)
        {
            return 0;
        }

        /// <summary>
        /// Reads the unit's Equipment property, giving null if it holds no TEquipment. Several
        /// callers dereference the result directly, so avatars must carry equipment.
        /// </summary>
        private TEquipment GetEquipment(TUnit unit)
        {
            TSuper obj = (unit.FindProperty(PropertyTypeEquipment) as TPropertyObject).ObjectValue;

            return obj as TEquipment;
        }

        private TEquipment GetEquipment_IFP(TUnit unit)
        {
            TSuper obj = (unit.FindProperty(PropertyTypeEquipment) as TPropertyObject).ObjectValue;

            return obj as TEquipment;
        }

        /// <summary>
        /// Characteristics are read the same way; ModifyWeaponWithAvatarCarac and
        /// RetrieveAgilityOrMinusOne use the result without a null check.
        /// </summary>
        private TCaracteristics GetCaracteristics(TUnit unit)
        {
            TSuper obj = (unit.FindProperty(PropertyTypeCaracteristics) as TPropertyObject).ObjectValue;

            return obj as TCaracteristics;
        }

        private TCaracteristics GetCaracteristics_IFP(TUnit unit)
        {
            TSuper obj = (unit.FindProperty(PropertyTypeCaracteristics) as TPropertyObject).ObjectValue;

            if (obj != null)
            {
                return obj as TCaracteristics;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the equipment armor, or the zero-reduction default, then passes it through armor
        /// charms for the final weapon's XP category. Because this calls GetWeapon, it relies on
        /// the per-frame weapon cache.
        /// </summary>
        public TArmor CurrentArmor(TUnit unit)
        {
            TArmor armor = GetEquipment(unit).CurrentArmor(this.RessourceLoader);

            if (armor == null)
            {
                armor = m_DefaultArmor;
            }

            return TCharmTypeArmor.ApplyCharmArmor(armor, unit, GetWeapon(unit).XPCategory);
        }

        /// <summary>
        /// Unlike the other equipment readers, this tolerates a unit with no equipment and returns
        /// null.
        /// </summary>
        public TArtifact CurrentLeftHandOrNull(TUnit unit)
        {
            TEquipment equpment = GetEquipment_IFP(unit);

            if (equpment != null)
            {
                TArtifact artifact = equpment.CurrentLeftHand(this.RessourceLoader);

                return artifact;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Chooses the template FX set from the graphic category of the weapon in use: sword, axe,
        /// bow or magic. Unknown categories and a null category fall back to the sword set.
        /// GetDurationPreShoot and GetDurationPostShoot read their timings from this set.
        /// </summary>
        public TFXSet CurrentFXSet(TUnit unit)
        {
            TWeapon weapon;
            TWeaponXPCategory xpCategory;
            TWeaponGraphicCategory graphicCategory;

            GetFinalWeaponAllInfo(unit, out weapon, out xpCategory, out graphicCategory);
            
            if (graphicCategory != null)
            {
                switch (graphicCategory.Category)
                {
                    case EWeaponGraphicCategory.Sword:
                        return UnitTemplateData.SwordFX;
                    case EWeaponGraphicCategory.Axe:
                        return UnitTemplateData.AxeFX;
                    case EWeaponGraphicCategory.Bow:
                        return UnitTemplateData.BowFX;
                    case EWeaponGraphicCategory.Magic:
                        return UnitTemplateData.MagicFX;
                    default:
                        return UnitTemplateData.SwordFX;
                };
            }

            return UnitTemplateData.SwordFX;
        }

        /// <summary>
        /// Works out which weapon applies to the current first order, without characteristic
        /// modifiers. A skill with its own weapon gives only a graphic category, leaving weapon and
        /// XP category null. An artifact order uses the artifact's first weapon, or the equipped
        /// one if it has none. Anything else uses the equipped weapon or the default.
        /// </summary>
        public void GetFinalWeaponAllInfo(TUnit unit, out TWeapon weapon, out TWeaponXPCategory xpCategory, out TWeaponGraphicCategory graphicCategory)
        {
            if ((unit.FirstOrder != null) &&
                (unit.FirstOrder.OrderType == TAIConst.OrderSkill))
            {
                TOrderWithAll orderAll = unit.FirstOrder as TOrderWithAll;

                // The skill index is the order's IntValue, looked up in SkillListOrNull's list
                // without level-0 skills.
                TSkill skill = unit.UnitType.FindSkillOrNull(unit, orderAll.IntValue);

                if (skill.StateOfUnit.IsSpecificWeapon)
                {
                    graphicCategory = skill.StateOfUnit.GetGraphicCategory();
                    xpCategory = null;
                    weapon = null;
                }
                else
                {
                    weapon = CurrentWeaponBeforeAvatarCaracteristics(unit);
                    xpCategory = weapon.XPCategory;
                    graphicCategory = weapon.GraphicCategory;
                }
            }
            else if ((unit.FirstOrder != null) &&
                (unit.FirstOrder.OrderType == TAIConst.OrderUseArtifactOnUnit))
            {
                TOrderWithUnitAndInt orderWithUnitAndInt = unit.FirstOrder as TOrderWithUnitAndInt;

                int idArtifact = orderWithUnitAndInt.IntValue;

                TUnitTemplateAvatar unitTemplateAvatar = unit.UnitType as TUnitTemplateAvatar;

                TArtifact artifact = unitTemplateAvatar.RessourceLoader.GetArtifact(idArtifact);

                // Only weapon slot 0 of the artifact is considered.
                weapon = artifact.GetWeaponOrNull(0);

                if (weapon != null)
                {
                    xpCategory = weapon.XPCategory;
                    graphicCategory = weapon.GraphicCategory;
                }
                else
                {
                    weapon = CurrentWeaponBeforeAvatarCaracteristics(unit);
                    xpCategory = weapon.XPCategory;
                    graphicCategory = weapon.GraphicCategory;
                }
            }
            else
            {
                weapon = CurrentWeaponBeforeAvatarCaracteristics(unit);
                xpCategory = weapon.XPCategory;
                graphicCategory = weapon.GraphicCategory;
            }
        }

        /// <summary>
        /// Returns the equipped weapon, or the default melee weapon, with no characteristics,
        /// skills or charms applied; GetWeapon builds the final weapon from this.
        /// </summary>
        private TWeapon CurrentWeaponBeforeAvatarCaracteristics(TUnit unit)
        {
            TWeapon weapon = GetEquipment(unit).CurrentWeapon(this.RessourceLoader);

            if (weapon == null)
            {
                return m_DefaultWeapon;
            }
            else
            {
                return weapon;
            }
        }

        /// <summary>
        /// Characteristics produce the final weapon from the base weapon, equipment, template data
        /// and the arcade flag. During a skill order, the skill's state is then handed the result
        /// to adjust before it is returned.
        /// </summary>
        public TWeapon ModifyWeaponWithAvatarCarac(TWeapon weapon, TUnit unit)
        {
            TCaracteristics caracteristics = GetCaracteristics(unit);

            TWeapon weaponFinal = caracteristics.ModifyWeaponWithAvatarCarac(
                weapon,
                GetEquipment(unit),
                this.UnitTemplateData,
                this.RessourceLoader,
                unit.World.IsArcadeMode);

            // SKILLS
            if ((unit.FirstOrder != null) &&
                (unit.FirstOrder.OrderType == TAIConst.OrderSkill))
            {
                TOrderWithAll orderAll = unit.FirstOrder as TOrderWithAll;

                TSkill skill = unit.UnitType.FindSkillOrNull(unit, orderAll.IntValue);

                skill.StateOfUnit.ModifyWeapon(unit, weaponFinal);
            }

            return weaponFinal;
        }

        /// <summary>
        /// Returns the final weapon per unit, cached in a world-held (frame, weapon) pair keyed by
        /// unit and a fixed name. It is rebuilt when the cached frame is older than the current
        /// one, or when the unit entered its state at exactly the current game time. E.g. with
        /// cache frame 10 and current frame 10, the weapon is reused unless a state was just
        /// entered. All callers within a frame share the returned weapon object.
        /// </summary>
        public TWeapon GetWeapon(TUnit unit)
        {
            TPair<int, TWeapon> weaponInCacheThisFrame =
               unit.World.GetOrCreateUnitFreeObjectSynchronized<TPair<int, TWeapon>>(
                   unit,
                   "TUnitTemplateAvatar_GetWeapon",
                   () => { return new TPair<int, TWeapon>(); });

            lock (weaponInCacheThisFrame)
            {
                if (weaponInCacheThisFrame.First < unit.World.Scheduler.Frame ||
                    (unit.State != null && unit.State.GameTimeEnterState == unit.World.Scheduler.GameTimeInSeconds))
                {
                    // The frame is stamped before the rebuild. Both steps run under the lock, so
                    // other callers never see the new stamp paired with the old weapon.
                    weaponInCacheThisFrame.First = unit.World.Scheduler.Frame;

                    TWeapon weaponFromEquipment = CurrentWeaponBeforeAvatarCaracteristics(unit);

                    TWeapon weaponFinal = ModifyWeaponWithAvatarCarac(weaponFromEquipment, unit);

                    weaponInCacheThisFrame.Second = weaponFinal;
                }

                return weaponInCacheThisFrame.Second;
            }
        }

        /// <summary>
        /// Pre-shoot time comes from the shoot FX of the current FX set, converted through the
        /// template's FX-to-interval table, so it follows skill or artifact orders through
        /// CurrentFXSet.
        /// </summary>
        public double GetDurationPreShoot(TUnit unit)
        {
            return CurrentFXSet(unit).ShootFX.DurationPreShoot(this.DicoFXToTimeInterval);
        }

        public double GetDurationPostShoot(TUnit unit)
        {
            return CurrentFXSet(unit).ShootFX.DurationPostShoot(this.DicoFXToTimeInterval);
        }

        /// <summary>
        /// Rebuilds charms from characteristics. It kills each charm flagged IsFromCaracteristics,
        /// then applies the bonus of every skill level the characteristics hold, matched to the
        /// template's bonus array by category and type names.
        /// </summary>
        public static void KillAndRelaunchBonusCharms_IFN(TUnit unit)
        {
            TUnitTemplateAvatar unitType = unit.UnitType as TUnitTemplateAvatar;
            TUnitTemplateDataAvatar unitTemplateData = unitType.UnitTemplateData;

            // Kill all charm built from skills (it will be placed again from current skills)
            if (unit.CharmListOrNull != null)
            {
                // Charms to kill are gathered first and killed after the loop, so the unit's charm
                // list is not being enumerated while they are killed. The list is only allocated
                // when a charm is found.
                TKillableList<TCharm> charmList = null;

                foreach (TCharm charm in unit.CharmListOrNull)
                {
                    if (charm.IsFromCaracteristics)
                    {
                        if (charmList == null)
                        {
                            charmList = new TKillableList<TCharm>();
                        }

                        charmList.Add(charm);
                    }
                }

                if (charmList != null)
                {
                    charmList.KillAllElements();
                }
            }

            if (unitTemplateData.BonusAndSkillArray != null)
            {
                // Characteristics come through THelperAvatar here. Without them or their skill
                // list no bonus is reapplied, although the old charms have already been killed.
                TCaracteristics caracteristics = THelperAvatar.GetCaracteristics(unit);
                
                if ((caracteristics != null) &&
                    (caracteristics.SkillList != null))
                {
                    for (int i = 0; i < unitTemplateData.BonusAndSkillArray.CategoryList.Count; i++)
                    {
                        TBonusAndSkillCategory category = unitTemplateData.BonusAndSkillArray.CategoryList[i];

                        for (int j = 0; j < category.TypeList.Count; j++)
                        {
                            TBonusAndSkillType type = category.TypeList[j];

                            for (int k = 0; k < caracteristics.SkillList.Count; k++)
                            {
                                TBonusAndSkillLevel skillLevel = caracteristics.SkillList[k];

                                // A skill level counts only when the names match and 1 ≤ Level ≤
                                // LevelList.Count; Level 2 picks LevelList[1]. Level 0 or an
                                // out-of-range level adds nothing, and duplicate matching entries
                                // apply their bonus once each.
                                if ((category.CategoryNameToTranslate == skillLevel.CategoryNameToTranslate) &&
                                    (type.TypeNameToTranslate == skillLevel.TypeNameToTranslate) &&
                                    (skillLevel.Level > 0) &&
                                    (skillLevel.Level <= type.LevelList.Count))
                                {
                                    TBonus bonus = type.LevelList[skillLevel.Level - 1].GetBonus();

                                    if (bonus != null)
                                    {
                                        bonus.ApplyBonus(unit);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Property callback for characteristics changes. On the master, for a non-test avatar with
        /// a nonzero id, the new characteristics are sent asynchronously. Then, for a live unit,
        /// charms are rebuilt, even on test avatars. Slaves do nothing here.
        /// </summary>
        private static void OnCaracteristicsChanged(TUnit unit)
        {
            TUnitTemplateAvatar unitType = unit.UnitType as TUnitTemplateAvatar;
            TUnitTemplateDataAvatar unitTemplateData = unitType.UnitTemplateData;
            
            if (unit.World.IsMaster)
            {
                if ((unit.FindProperty(unitType.PropertyTypeIsTest) as TPropertyBool).BoolValue == false)
                {
                    int idAvatar = (unit.FindProperty(unitType.PropertyTypeIdAvatar) as TPropertyInt).IntValue;

                    if (idAvatar != 0)
                    {
                        TCaracteristics caracteristics = unitType.GetCaracteristics(unit);

                        TMessageSetAvatarCaracteristics messageSetAvatarCaracteristics = new TMessageSetAvatarCaracteristics();

                        messageSetAvatarCaracteristics.Caracteristics = caracteristics;
                        messageSetAvatarCaracteristics.IdAvatar = idAvatar;

                        TMessageSender.GetSingleton().FireMessageAsync(messageSetAvatarCaracteristics);
                    }
                }

                if (unit.Killed == false)
                {
                    KillAndRelaunchBonusCharms_IFN(unit);
                }
            }
        }

        /// <summary>
        /// Equipment counterpart of OnCaracteristicsChanged, with the same master, test and id
        /// checks. It sends the equipment but rebuilds no charms.
        /// </summary>
        private static void OnEquipmentChanged(TUnit unit)
        {
            TUnitTemplateAvatar unitType = unit.UnitType as TUnitTemplateAvatar;
            TUnitTemplateDataAvatar unitTemplateData = unitType.UnitTemplateData;
            
            if (unit.World.IsMaster)
            {
                if ((unit.FindProperty(unitType.PropertyTypeIsTest) as TPropertyBool).BoolValue == false)
                {
                    int idAvatar = (unit.FindProperty(unitType.PropertyTypeIdAvatar) as TPropertyInt).IntValue;

                    if (idAvatar != 0)
                    {
                        TEquipment equipment = unitType.GetEquipment(unit);

                        TMessageSetAvatarEquipment messageSetAvatarEquipment = new TMessageSetAvatarEquipment();

                        messageSetAvatarEquipment.Equipment = equipment;
                        messageSetAvatarEquipment.IdAvatar = idAvatar;

                        TMessageSender.GetSingleton().FireMessageAsync(messageSetAvatarEquipment);
                    }
                }
            }
        }

        /// <summary>
        /// After the base handles weapon XP, the master sends the current characteristics for a
        /// non-test avatar with a nonzero id.
        /// </summary>
        public override void OnWeaponXPWon(TUnit unit)
        {
            base.OnWeaponXPWon(unit);

            if (unit.World.IsMaster)
            {
                if ((unit.FindProperty(this.PropertyTypeIsTest) as TPropertyBool).BoolValue == false)
                {
                    int idAvatar = (unit.FindProperty(this.PropertyTypeIdAvatar) as TPropertyInt).IntValue;

                    if (idAvatar != 0)
                    {
                        TMessageSetAvatarCaracteristics messageSetAvatarCaracteristics = new TMessageSetAvatarCaracteristics();

                        messageSetAvatarCaracteristics.Caracteristics = THelperAvatar.GetCaracteristics(unit);
                        messageSetAvatarCaracteristics.IdAvatar = idAvatar;

                        TMessageSender.GetSingleton().FireMessageAsync(messageSetAvatarCaracteristics);
                    }
                }
            }
        }

        /// <summary>
        /// On the master, this reports kill XP for the game, records the XP as a free value and
        /// updates kill statistics.
        /// </summary>
        public override void OnXPWon(TUnit unit, int xp, bool isLevelUp, TUnit targetUnitKilledOrNull)
        {
            base.OnXPWon(unit, xp, isLevelUp, targetUnitKilledOrNull);

            if (unit.World.IsMaster)
            {
                if ((unit.FindProperty(this.PropertyTypeIsTest) as TPropertyBool).BoolValue == false)
                {
                    int idGame = (unit.FindProperty(this.PropertyTypeIdGame) as TPropertyInt).IntValue;

                    // XP is sent only with a positive game id and a positive avatar id; the test
                    // flag is checked again through THelperAvatar.
                    if ((idGame > 0) && (THelperAvatar.GetAvatarId(unit) > 0) && (THelperAvatar.IsTest(unit) == false))
                    {
                        TMessageAddXPFromKill messageAddXP = new TMessageAddXPFromKill();

                        messageAddXP.IdGame = idGame;
                        messageAddXP.XPFromKillToAdd = xp;
                        messageAddXP.IsLevelUp = isLevelUp;

                        TMessageSender.GetSingleton().FireMessageAsync(messageAddXP);
                    }
                }

                // This runs even for test avatars and for game id 0.
                unit.UnitType.SetFreeValue(unit, new TFreeValueXPWon(xp));

                if ((targetUnitKilledOrNull != null) && (targetUnitKilledOrNull.UnitType.IdAbsolute != 0))
                {
                    // Statistics are changed on a clone and stored back through SetCaracteristics,
                    // so the unit's characteristics object is replaced rather than altered in
                    // place. Targets whose type has IdAbsolute 0 are not counted.
                    TCaracteristics caracteristics = TODX.GetSingleton().Clone<TCaracteristics>(this.GetCaracteristics(unit));

                    if (caracteristics.UnitKilledList == null)
                    {
                        caracteristics.UnitKilledList = new TList<TUnitKilledStatistics>();
                    }

                    TUnitKilledStatistics unitKilledStatistics = null;

                    // The last entry with the killed type's IdAbsolute is used, and a pooled entry
                    // is added if none exists. E.g. an entry for id 42 with MaxIdUnitTypeVer 2 and
                    // Number 5 becomes 3 and 6 after killing a version 3 unit.
                    foreach (TUnitKilledStatistics statsTest in caracteristics.UnitKilledList)
                    {
                        if (statsTest.IdUnitTypeAbsolute == targetUnitKilledOrNull.UnitType.IdAbsolute)
                        {
                            unitKilledStatistics = statsTest;
                        }
                    }

                    if (unitKilledStatistics == null)
                    {
                        unitKilledStatistics = TPooled<TUnitKilledStatistics>.GetOrCreate();

                        unitKilledStatistics.IdUnitTypeAbsolute = targetUnitKilledOrNull.UnitType.IdAbsolute;
                        caracteristics.UnitKilledList.Add(unitKilledStatistics);
                    }

                    if (unitKilledStatistics.MaxIdUnitTypeVer < targetUnitKilledOrNull.UnitType.IdVer)
                    {
                        unitKilledStatistics.MaxIdUnitTypeVer = targetUnitKilledOrNull.UnitType.IdVer;
                    }

                    unitKilledStatistics.Number++;

                    THelperAvatar.SetCaracteristics(unit, caracteristics);
                }
            }
        }

        /// <summary>
        /// The base handles its part of the artifact use first; then the artifact's own server-side
        /// effect runs with the same target, position and roll.
        /// </summary>
        public override void UseArtifact(TUnit unit, int idArtifact, TUnit targetUnit, TVector2D targetPosition, int randomIntBetweenZeroAnd99)
        {
            base.UseArtifact(
                unit,
                idArtifact,
                targetUnit,
                targetPosition,
                randomIntBetweenZeroAnd99);

            TArtifact artifact = RessourceLoader.GetArtifact(idArtifact);

            artifact.OnUseOnServer(unit, targetUnit, targetPosition, randomIntBetweenZeroAnd99);
        }

        /// <summary>
        /// Returns the skills of a live unit, or null once it is killed. Results are cached per
        /// frame in two separate lists, one for each includeLevel0 value, because the bool is
        /// appended to the cache key. The same list object is cleared and refilled each frame, so a
        /// caller keeping it will see its contents change.
        /// </summary>
        public override TList<TSkill> SkillListOrNull(TUnit unit, bool includeLevel0)
        {
            if (unit.Killed)
            {
                return null;
            }

            TPair<int, TList<TSkill>> skillListInCacheThisFrame = 
                unit.World.GetOrCreateUnitFreeObjectSynchronized<TPair<int, TList<TSkill>>>(
                    unit,
                    "UTA_SLON" + includeLevel0,
                    () => { return new TPair<int, TList<TSkill>>(-1, new TList<TSkill>()); });

            lock (skillListInCacheThisFrame)
            {
                if (skillListInCacheThisFrame.First != unit.World.Scheduler.Frame)    // Check only once by frame
                {
                    skillListInCacheThisFrame.Second.Clear();

                    if (UnitTemplateData.BonusAndSkillArray != null)
                    {
                        TCaracteristics caracteristics = THelperAvatar.GetCaracteristics(unit);

                        if ((caracteristics != null) &&
                            (caracteristics.SkillList != null))
                        {
                            for (int i = 0; i < UnitTemplateData.BonusAndSkillArray.CategoryList.Count; i++)
                            {
                                TBonusAndSkillCategory category = UnitTemplateData.BonusAndSkillArray.CategoryList[i];

                                for (int j = 0; j < category.TypeList.Count; j++)
                                {
                                    TBonusAndSkillType type = category.TypeList[j];

                                    bool found = false;

                                    for (int k = 0; k < caracteristics.SkillList.Count; k++)
                                    {
                                        TBonusAndSkillLevel skillLevel = caracteristics.SkillList[k];

                                        // Each owned level between 1 and LevelList.Count adds the
                                        // skill at LevelList[Level - 1]; level 3 uses
                                        // LevelList[2]. Its background icon is the campaign image
                                        // for that level when the campaign list has that many
                                        // entries.
                                        if ((category.CategoryNameToTranslate == skillLevel.CategoryNameToTranslate) &&
                                            (type.TypeNameToTranslate == skillLevel.TypeNameToTranslate) &&
                                            (skillLevel.Level > 0) &&
                                            (skillLevel.Level <= type.LevelList.Count))
                                        {
                                            TSkill skill = type.LevelList[skillLevel.Level - 1].GetSkill();

                                            if (skill != null)
                                            {
                                                if ((TConst.GetSingleton().GetConstCampaign(unit.World.IdCampaign).BackGroundImageListForSkillLevels != null) &&
                                                    (TConst.GetSingleton().GetConstCampaign(unit.World.IdCampaign).BackGroundImageListForSkillLevels.Count > (skillLevel.Level - 1)))
                                                {
                                                    skill.BackgroundIcon = TConst.GetSingleton().GetConstCampaign(unit.World.IdCampaign).BackGroundImageListForSkillLevels[skillLevel.Level - 1].Image;
                                                }
                                                
                                                skillListInCacheThisFrame.Second.Add(skill);
                                            }

                                            found = true;
                                        }
                                    }

                                    // A type with no matching level entry adds its first-level
                                    // skill only when includeLevel0 is set, using the first
                                    // campaign background image.
                                    if (found == false)
                                    {
                                        if (includeLevel0)
                                        {
                                            TSkill startingSkill = type.LevelList[0].GetSkill();

                                            if (startingSkill != null)
                                            {
                                                if ((TConst.GetSingleton().GetConstCampaign(unit.World.IdCampaign).BackGroundImageListForSkillLevels != null) &&
                                                    (TConst.GetSingleton().GetConstCampaign(unit.World.IdCampaign).BackGroundImageListForSkillLevels.Count > 0))
                                                {
                                                    startingSkill.BackgroundIcon = TConst.GetSingleton().GetConstCampaign(unit.World.IdCampaign).BackGroundImageListForSkillLevels[0].Image;
                                                }
                                                
                                                skillListInCacheThisFrame.Second.Add(startingSkill);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }


                    // The frame stamp is set only after the list is complete, all under the lock.
                    skillListInCacheThisFrame.First = unit.World.Scheduler.Frame;
                }

                return skillListInCacheThisFrame.Second;
            }
        }

        /// <summary>
        /// Indexes into the list without level-0 skills, the same list the skill orders index with
        /// their IntValue. Negative or out-of-range indexes, and dead units, give null.
        /// </summary>
        public override TSkill FindSkillOrNull(TUnit unit, int skillIndex)
        {
            TList<TSkill> skillList = SkillListOrNull(unit, false);

            if ((skillList != null) && (skillIndex >= 0) && (skillIndex < skillList.Count))
            {
                return skillList[skillIndex];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// IndexOf returns -1 when the skill is not in the current list.
        /// </summary>
        public override int FindIndexOfSkill(TUnit unit, TSkill skill)
        {
            TList<TSkill> skillList = SkillListOrNull(unit, false);

            int index = skillList.IndexOf(skill);

            return index;
        }

        /// <summary>
        /// These getters return template values only, with no equipment, characteristics or charms
        /// applied.
        /// </summary>
        public int GetStrength()
        {
            return UnitTemplateData.GetStrength();
        }

        public double GetPVMax()
        {
            return UnitTemplateData.GetPVMax();
        }

        public double GetManaMax()
        {
            return UnitTemplateData.GetManaMax();
        }

        public int GetAgility()
        {
            return UnitTemplateData.GetAgility();
        }

        public double GetVisionRange()
        {
            return UnitTemplateData.GetVisionRange();
        }

        public int GetIntelligence()
        {
            return UnitTemplateData.GetIntelligence();
        }

        public int GetDamage()
        {
            return UnitTemplateData.GetDamage();
        }

        /// <summary>
        /// Friend scanning is needed by the healing branch of
        /// ShouldThinkIfScannerChange_MoveAndAttack.
        /// </summary>
        public override bool ShouldScanFriendUnits(TUnit unit)
        {
            return true;
        }
    }
}
