/*
 * Reads template data, version ids, cached unit types and graphic descriptors from a unit type,
 * all through one cast to TCommonUnitTypeFromTemplate. The OrNull methods return null or 0 when
 * the cast or lookup yields nothing. The NotNull methods dereference the cast result directly.
 */
using Common;
using Common.Unit;
using Message.Unit;
using Player.UnitType;
using Client.Loader;
using UnitTemplate.Common;

namespace Player.Helper
{
    public class THelperUnitType
    {
        /// <summary>
        /// The "as" cast returns null both for a null unit type and for a type that is not
        /// TCommonUnitTypeFromTemplate.
        /// </summary>
        public static TCommonUnitTypeFromTemplate CommonUnitTypeFromTemplate(TUnitType unitType)
        {
            return unitType as TCommonUnitTypeFromTemplate;
        }

        /// <summary>
        /// Null when the unit has no type or a type not built from a template;
        /// GetUnitTemplateDataNotNull throws for such a type instead.
        /// </summary>
        public static TUnitTemplateData GetUnitTemplateDataOrNull(TUnitType unitType)
        {
            TUnitTemplateData unitTemplateData = CommonUnitTypeFromTemplate(unitType)?.GetUnitTemplateData();
            return unitTemplateData;
        }

        public static TUnitTemplateData GetUnitTemplateDataNotNull(TUnitType unitType)
        {
            TUnitTemplateData unitTemplateData = CommonUnitTypeFromTemplate(unitType).GetUnitTemplateData();
            return unitTemplateData;
        }

        /// <summary>
        /// Returns 0 when there is no template data, and GetUnitTypeCacheElementOrNull treats only
        /// positive ids as loadable.
        /// </summary>
        public static int GetIdUnitTypeVerOrZero(TUnitType unitType)
        {
            TUnitTemplateData unitTemplateData = GetUnitTemplateDataOrNull(unitType);
            if (unitTemplateData != null)
            {
                return unitTemplateData.IdUnitTypeVer;
            }
            return 0;
        }

        public static TUnitTypeCacheElement GetUnitTypeCacheElementOrNull(TUnitType unitType, IRessourceLoaderClient ressourceLoaderClient)
        {
            int id = GetIdUnitTypeVerOrZero(unitType);
            if (id > 0)
            {
                // Passes no listener, so the returned element is whatever the loader holds right
                // now, which may be null while the type is still loading.
                TUnitTypeCacheElement unitTypeCacheElement = ressourceLoaderClient.GetUnitType_IFP(id, null);
                return unitTypeCacheElement;
            }
            return null;
        }

        public static TGraphicDescriptor GetGraphicDescriptorNotNull(TUnitType unitType)
        {
            // Only the unit-type cast is assumed to succeed; if the descriptor is not a
            // TGraphicDescriptor, the "as" cast still returns null.
            return CommonUnitTypeFromTemplate(unitType).GraphicDescriptor as TGraphicDescriptor;
        }

        public static TGraphicDescriptor GetGraphicDescriptorOrNull(TUnitType unitType)
        {
            // Unlike the descriptor check, the unit-type cast is not guarded, so a non-template
            // unit type throws a NullReferenceException here too.
            if (CommonUnitTypeFromTemplate(unitType).GraphicDescriptor is TGraphicDescriptor)
            {
                return (CommonUnitTypeFromTemplate(unitType).GraphicDescriptor as TGraphicDescriptor);
            }
            return null;
        }
    }
}
