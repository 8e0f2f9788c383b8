/*
 * Draws cadaver units. Every state maps to the single FX whose id is stored on the unit, and on
 * the map a state mobile that reads its FX through this descriptor is added above the base
 * mobiles.
 */
using Client.Loader;
using Client.Mobile;
using Client.View;
using Common.CommandBase;
using Common.Generic;
using Common.ODX;
using Common.Unit;
using GraphicDescriptor;
using Loader;
using Message.Ressource;
using UnitTemplate.UnitType;

namespace GraphicDescriptor
{
    public class TGraphicDescriptorCadaver : TGraphicDescriptorCommon<UnitTemplate.UnitType.TUnitTemplateDataCadaver>
    {
        #region Methods
        #region Config

        public override void Init(TUnitType unitType)
        {
            base.Init(unitType);
        }

        /// <summary>
        /// stateType is ignored. The unit must carry the property named by PropertyTypeFX as a
        /// TPropertyInt, and that property's value is the FX id that is loaded.
        /// </summary>
        public override TCommand GetFX(TUnit unit, TStateType stateType)
        {
            TUnitTypeCadaver unittypecadaver = (unit.UnitType as TUnitTypeCadaver);
            int idFX = (unit.FindProperty(unittypecadaver.PropertyTypeFX) as TPropertyInt).IntValue;
            return TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
                    idFX, (IOnFXLoaded)null).Command;
        }

        #endregion
        #region Refresh

        public override void CreateMobileListForMap(TUnit unit, bool isEditMode, TView view)
        {
            base.CreateMobileListForMap(unit, isEditMode, view);

            // Display Master's animation above everything, no matter if there's no bonus to render.
            var mobileWithState = new TMobileWithState(unit, (IGetFX)this, view, TLeefZIndex.CLOTHING_PLUS);
            // The mobile sits at the CLOTHING_PLUS z index, as a son of the unit's mobile for this
            // view, and is launched only after being attached.
            unit.UnitClientData.MobileUnit(view).AddSon(mobileWithState);
            mobileWithState.Launch();
        }
        #endregion
        #endregion
    }
}
