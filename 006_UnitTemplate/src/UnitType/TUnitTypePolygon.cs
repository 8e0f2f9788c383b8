/*
 * Defines a map unit whose shape is a polygon held as a string property, used to block ground
 * movement for light units, heavy units or both, and to block vision fully or softly. The template
 * data gives a 1 by 1 default size and the editor polygon icon. Init registers five properties,
 * and the getters read them back by index 0 to 4 in that same order. Saving in the editor requires
 * at least one blocking flag and resets position, orientation and scale. The collision and vision
 * queries parse the string and translate it by the unit position.
 */
using Common;
using Common.CommandIA;
using Common.CommandBase;
using Common.Helper;
using Common.ODX;
using Common.Player;
using Common.Unit;
using Common.Generic;
using Common.Geom;
using Common.World;

using Message.Interface;
using Message.Unit;
using Message.Ressource;

namespace UnitTemplate.UnitType
{
	#region TUnitTemplateData

	/// <summary>
	/// Template data for polygon units: a default size of 1 by 1 and a fixed editor icon, whatever
	/// unit is passed.
	/// </summary>
	public class TUnitTemplateDataPolygon : TUnitTemplateData
	{
		#region Constructors
		public TUnitTemplateDataPolygon()
        {
            DefaultSize = new TVector2D(1, 1);
        }
		#endregion Constructors
        protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            return null;
        }
        public override int GetIconImageVer(TUnit unitOrNull, IRessourceLoader ressourceLoader)
        {
            return TConst.GetSingleton().Image.Editor.PolygonIcon;
        }
    }

    #endregion TUnitTemplateData


    #region TUnitTypePolygon

    public class TUnitTypePolygon : TGenericUnitTypeFromTemplate<TUnitTemplateDataPolygon>
    {
        #region Constructors
        public TUnitTypePolygon()
        {

		}
		public TUnitTypePolygon(
			TUnitTemplateData data,
			TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
		:base(data, dicoFXToTimeInterval)
		{}
		#endregion Constructors

        public override EUnitTypeLoadOrder LoadOrder()
        {
            return EUnitTypeLoadOrder.Ground;
        }

        /// <summary>
        /// Index 0 is the first property added in Init, the polygon string; indices 1 to 4 below
        /// follow the same order, so the two lists must be kept aligned.
        /// </summary>
        public TPropertyTypeString PropertyTypePolygon
        {
            get
            {
                return GetPropertyString(0);
            }
        }
        

        public override EUnitTypeSelectionCategory SelectionCategory()
		{
			return EUnitTypeSelectionCategory.Polygon;
		}

        public TPropertyTypeBool PropertyTypeIsGroundBlockedForLightUnit
        {
            get
            {
                return GetPropertyBool(1);
            }
        }
        public TPropertyTypeBool PropertyTypeIsGroundBlockedForHeavyUnit
        {
            get
            {
                return GetPropertyBool(2);
            }
        }

        public TPropertyTypeBool PropertyTypeIsVisionBlocked
        {
            get
            {
                return GetPropertyBool(3);
            }
        }

        public TPropertyTypeBool PropertyTypeIsVisionSoftBlocked
        {
            get
            {
                return GetPropertyBool(4);
            }
        }

		/// <summary>
		/// The polygon reports ground collision even when both ground flags are off; in that case
		/// RetrieveGroundCollision returns null.
		/// </summary>
		public override bool HasGroundCollision()
		{
			return true;
		}
        /// <summary>
        /// The box is built from the polygon as stored, without adding the unit position. A null
        /// string gives a default-constructed box.
        /// </summary>
        public override TBoundingBox2D BoundingBox(TUnit unit)
        {
            string createionString = (unit.FindProperty(PropertyTypePolygon) as TPropertyString).StringValue;
            if (createionString != null)
            {
                TPolygon2D ooc = TPolygon2D.ConvertStringToPolygon(createionString);
                return ooc.GetBoundingBox();
            }

            return new TBoundingBox2D();
        }

        /// <summary>
        /// Polygons cannot be selected or shot. The five properties are added in the order the
        /// index-based getters expect. The vision-blocked entry uses the ODX path IsVisionBlocked
        /// but the name IsVisionFullyBlocked.
        /// </summary>
        public override void Init(IRessourceLoader ressourceLoader)
		{
			IsSelectionable = false;
			IsShootable = false;
			IsAlwaysVisibleIfNeutral = false;

            AddOrReUsePropertyString(TODX.GetSingleton(), "/CommonProperty/Polygon", false, "Polygon");
            AddOrReUsePropertyBool(TODX.GetSingleton(), "/CommonProperty/IsGroundBlockedForLightUnit", true, "IsGroundBlockedForLightUnit");
            AddOrReUsePropertyBool(TODX.GetSingleton(), "/CommonProperty/IsGroundBlockedForHeavyUnit", true, "IsGroundBlockedForHeavyUnit");
            AddOrReUsePropertyBool(TODX.GetSingleton(), "/CommonProperty/IsVisionBlocked", true, "IsVisionFullyBlocked");
            AddOrReUsePropertyBool(TODX.GetSingleton(), "/CommonProperty/IsVisionSoftBlocked", true, "IsVisionSoftBlocked");
        }
        /// <summary>
        /// The base check runs first; if it fails, its error is returned unchanged and no polygon
        /// rule is applied.
        /// </summary>
        public override bool CheckAndCorrectBeforeSaveInEditor(TUnit unit, out string error)
        {
            if (base.CheckAndCorrectBeforeSaveInEditor(unit, out error))
            {
                // The polygon is parsed here only so the error message can show it.
                TPolygon2D poly = TPolygon2D.ConvertStringToPolygon((unit.FindProperty(PropertyTypePolygon) as TPropertyString).StringValue);
                // All four flags false means the polygon affects neither movement nor sight, so
                // saving is refused.
                if ((unit.FindProperty(PropertyTypeIsGroundBlockedForHeavyUnit) as TPropertyBool).BoolValue == false
                    && (unit.FindProperty(PropertyTypeIsGroundBlockedForLightUnit) as TPropertyBool).BoolValue == false
                    && (unit.FindProperty(PropertyTypeIsVisionBlocked) as TPropertyBool).BoolValue == false
                    && (unit.FindProperty(PropertyTypeIsVisionSoftBlocked) as TPropertyBool).BoolValue == false)
                {
                    error = "A polygon doesn't act on vision nor occupation: " + poly.ToDisplayableString();
                    return false;
                }
                // The unit is placed at the origin with orientation (1, 0) and scale 1.
                // Translating by Position2D in the retrieval methods then adds nothing for units
                // saved this way.
                unit.SetPositionOrientation(TVector2D.Zero, new TVector2D(1, 0));
                unit.Scale = 1;
                return true;
            }
            return false;
        }

        public override void InitOnMaster()
        {
        }
        
        /// <summary>
        /// isStaticGroundOccupation is always true. Only the light-unit flag is passed out; the
        /// heavy flag only decides whether a polygon is returned. For example, light false and
        /// heavy true gives the translated polygon with isGroundBlockedForLightUnit false.
        /// </summary>
        public override TPolygon2D RetrieveGroundCollision(TUnit unitNotToUseExceptForPolygon, out bool isGroundBlockedForLightUnit, out bool isStaticGroundOccupation)
        {
            isStaticGroundOccupation = true;
            
            string polyonOffsetStr = (unitNotToUseExceptForPolygon.FindProperty(PropertyTypePolygon) as TPropertyString).StringValue;
            isGroundBlockedForLightUnit = (unitNotToUseExceptForPolygon.FindProperty(PropertyTypeIsGroundBlockedForLightUnit) as TPropertyBool).BoolValue;
            bool isGroundBlockedForHeavyUnit = (unitNotToUseExceptForPolygon.FindProperty(PropertyTypeIsGroundBlockedForHeavyUnit) as TPropertyBool).BoolValue;

            if (polyonOffsetStr != null)
            {
                // With neither ground flag set, null is returned even when a polygon string
                // exists.
                if (isGroundBlockedForHeavyUnit || isGroundBlockedForLightUnit)
                {
                    TPolygon2D polyOffset = TPolygon2D.ConvertStringToPolygon(polyonOffsetStr);
                    return polyOffset.Translate(unitNotToUseExceptForPolygon.Position2D);
                }
            }
            return null;
        }

        /// <summary>
        /// Same pattern for vision, with a TPolygon2D_F polygon. If only soft blocking is set, the
        /// polygon is still returned and isVisionFullyBlocked is false, so callers use the flag to
        /// tell full blocking from soft blocking.
        /// </summary>
        public override TPolygon2D_F RetrieveVisionBlockedPolygon(TUnit unit, out bool isVisionFullyBlocked)
        {
            string polyonOffsetStr = (unit.FindProperty(PropertyTypePolygon) as TPropertyString).StringValue;
            isVisionFullyBlocked = (unit.FindProperty(PropertyTypeIsVisionBlocked) as TPropertyBool).BoolValue;
            bool isVisionSoftBlocked = (unit.FindProperty(PropertyTypeIsVisionSoftBlocked) as TPropertyBool).BoolValue;

            if (polyonOffsetStr != null)
            {
                if (isVisionFullyBlocked || isVisionSoftBlocked)
                {
                    TPolygon2D_F polyOffset = TPolygon2D_F.ConvertStringToPolygon(polyonOffsetStr);
                    return polyOffset.Translate(unit.Position2D);
                }
            }
            
            return null;
        }
    }

    #endregion TUnitTypePolygon
}
