/*
 * Scenery talkers are selectable, usable buildings that show a scenario tip when a moving avatar
 * comes close. The data constructor sizes a circular detection surface from DefaultSize, and that
 * circle drives a detect state built by TStateTypeBuilderWaitIsTaken; on the master,
 * TBrainSceneryTalker returns that state on each think. When the state exits, nearby units are
 * scanned. Each live, started, shootable, moving avatar inside the circle gets a tip built from
 * the talker's InterfaceBuilder property, and both its first order and the talker's are killed.
 * The editor refuses to save a talker with no InterfaceBuilder.
 */
namespace UnitTemplate.UnitType
{
    using global::Common.CommandBase;
    using global::Common.Generic;
    using global::Common.Geom;
    using global::Common.Helper;
    using global::Common.Interface;
    using global::Common.ODX;
    using global::Common.Unit;

    using Message.Interface;
    using Message.Unit;

    using UnitTemplate.CommandScript;
    using UnitTemplate.Common;
    using UnitTemplate.StateType;

    public class TUnitTemplateSceneryTalker : TGenericUnitTypeFromTemplate<TUnitTemplateDataSceneryTalker>
    {
        #region Fields
        private TStateType m_StateDetect;
        private IRessourceLoader m_RessourceLoader;
        /// <summary>
        /// Only the data constructor sets this, so Init and detection need an instance built
        /// through that constructor.
        /// </summary>
        private TSurface m_Surface;
        #endregion

        #region Properties
        public TStateType StateDetect
        {
            get
            {
                return this.m_StateDetect;
            }
        }

        internal IRessourceLoader RessourceLoader
        {
            get
            {
                return this.m_RessourceLoader;
            }
        }

        public TPropertyTypeObject PropertyTypeInterfaceBuilder
        {
            get
            {
                // Index 0 pairs with InterfaceBuilder, the one property Init adds.
                return GetPropertyObject(0);
            }
        }
        #endregion

        #region Methods

        public TUnitTemplateSceneryTalker()
            : base()
        {
        }

        public TUnitTemplateSceneryTalker(TUnitTemplateDataSceneryTalker data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            : base(data, dicoFXToTimeInterval)
        {
            TSurface_Circle surface = new TSurface_Circle();
            // The radius is half the DefaultSize norm plus 1; for example, if Norme() returns 4,
            // the radius is 0.5 * 4 + 1 = 3.
            surface.Radius = 0.5 * data.DefaultSize.Norme() + 1.0;
            m_Surface = surface;
        }

        public override bool HasGroundCollision()
        {
            return true;
        }

        public override EUnitTypeSelectionCategory SelectionCategory()
        {
            return EUnitTypeSelectionCategory.UnitBuilding;
        }

        public override void Init(IRessourceLoader ressourceLoader)
        {
            IsSelectionable = true;
            IsUsable = true;
            IsShootable = false;
            IsAlwaysVisibleIfNeutral = true;

            // Stored before the builder call at the end of Init, which reads it through
            // RessourceLoader.
            m_RessourceLoader = ressourceLoader;

            base.Init(ressourceLoader);

            TODX odx = TODX.GetSingleton();

            this.AddOrReUsePropertyObject(odx, "/CommonProperty/InterfaceBuilder", true, "InterfaceBuilder", typeof(TInterfaceBuilder));

            this.m_StateDetect = this.AddState(odx, "Detect", "D", UnitTemplateData.RootDatabaseName + "/Detect", false);

            // Wires Detect_OnExitOnMasterOrSlaveOnly as the exit handler, with m_Surface as the
            // shared detection circle.
            new TStateTypeBuilderWaitIsTaken(0.5, false, m_Surface, this.Detect_OnExitOnMasterOrSlaveOnly, RessourceLoader).Build(this.m_StateDetect);
        }

        public override void InitOnMaster()
        {
            // Master-side brain; it returns the detect state on each think.
            this.Brain = new TBrainSceneryTalker();
        }

        public override bool CheckAndCorrectBeforeSaveInEditor(TUnit unit, out string error)
        {
            // Base checks run first; only if they pass is the InterfaceBuilder required, and a
            // missing one fails the save with an error.
            if (base.CheckAndCorrectBeforeSaveInEditor(unit, out error))
            {
                if ((unit.FindProperty(this.PropertyTypeInterfaceBuilder) as TPropertyObject).ObjectValue as TInterfaceBuilder == null)
                {
                    error = "InterfaceBuilder property must be defined";
                    return false;
                }

                return true;
            }

            return false;
        }

        public override TPolygon2D RetrieveGroundCollision(TUnit unitNotToUseExceptForPolygon, out bool isGroundBlockedForLightUnit, out bool isStaticGroundOccupation)
        {
            isStaticGroundOccupation = false;
            // Light-unit blocking comes from data; a null or non-polygon GroundCollision gives no
            // ground shape.
            isGroundBlockedForLightUnit = UnitTemplateData.IsGroundBlockedForLightUnit;

            if (UnitTemplateData.GroundCollision != null)
            {
                if (TPolygon2D.IsStringAPolygon(UnitTemplateData.GroundCollision))
                {
                    TPolygon2D tmp = TPolygon2D.ConvertStringToPolygon(UnitTemplateData.GroundCollision);
                    return (tmp.Scale(UnitTemplateData.DefaultSize));
                }
                else
                    return null;
            }
            else
                return null;
        }

        public override TPolygon2D_F RetrieveVisionBlockedPolygon(TUnit unit, out bool isVisionFullyBlocked)
        {
            isVisionFullyBlocked = false;

            if (UnitTemplateData.VisionBlockedPolygon != null)
            {
                if (TPolygon2D.IsStringAPolygon(UnitTemplateData.VisionBlockedPolygon))
                {
                    TPolygon2D_F tmp = TPolygon2D_F.ConvertStringToPolygon(UnitTemplateData.VisionBlockedPolygon);
                    // The fully-blocked flag is taken from data only when a valid polygon exists;
                    // otherwise it stays false.
                    isVisionFullyBlocked = UnitTemplateData.IsVisionFullyBlocked;
                    return (tmp.Scale(UnitTemplateData.DefaultSize));
                }
                else
                    return null;
            }
            else
                return null;

        }


        private void Detect_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            TListStruct10<TUnit> tmpList = new TListStruct10 <TUnit>();
            // Coarse pass: the grid returns units overlapping the circle's bounding box around the
            // talker, and the exact circle test comes later.
            unit.World.UnitGrid.Select(m_Surface.GetBoundingBox(unit), ref tmpList);

            for (int i = 0; i < tmpList.Count; i++)
            {
                TUnit nearUnit = tmpList[i];

                // Skips dead, unstarted or unshootable units, then units whose speed is not
                // positive, so only moving avatars trigger a tip.
                if (!nearUnit.Killed && nearUnit.UnitType.IsShootable && nearUnit.Started)
                {
                    if (nearUnit.UnitType.RetrieveSpeed(nearUnit) > 0)
                    {
                        // Exact test against the circle, made after the cheaper checks.
                        if (m_Surface.Intersect(unit, nearUnit))
                        {
                            if (nearUnit.UnitType.IsAvatar())
                            {
                                TInterfaceBuilder interfaceBuilder = (unit.FindProperty(this.PropertyTypeInterfaceBuilder) as TPropertyObject).ObjectValue as TInterfaceBuilder;

                                if (interfaceBuilder != null)
                                {
                                    // The tip spawns at the avatar's position; a talker without an
                                    // InterfaceBuilder still cancels the orders below.
                                    TCommandSpawnScenarioTip.SpawnScenarioTip(unit, unit.World, nearUnit.Position2D, interfaceBuilder, false);
                                }

                                // The first orders of both units are cancelled, each only if
                                // present.
                                if (nearUnit.FirstOrder != null)
                                    nearUnit.FirstOrder.Kill();

                                if (unit.FirstOrder != null)
                                    unit.FirstOrder.Kill();
                            }
                        }
                    }
                }
            }
        }

        #endregion Methods
    }
}
