/*
 * Draws destructible one-shot traps. A state mobile at the OVER z index plays this descriptor's FX
 * for each state. Init registers fixed commands for the detect, pre-shoot and post-shoot states,
 * and the minimap color is taken from the detect FX.
 */
using Client.Loader;
using Client.Mobile;
using Client.View;
using Common.CommandBase;
using Common.Generic;
using Common.Unit;
using Loader;
using Player.UnitType;
using UnitTemplate.Common;
using UnitTemplate.UnitType;

namespace GraphicDescriptor
{
    public class TGraphicDescriptorDestructibleOneShotTrap : TGraphicDescriptorCommon<TUnitTemplateDataDestructibleOneShotTrap>
    {
        #region Methods
        /// <summary>
        /// Base mobiles come first; the state mobile is attached to the unit's mobile for this view
        /// before it is launched.
        /// </summary>
        public override void CreateMobileListForMap(TUnit unit, bool isEditMode, TView view)
        {
            base.CreateMobileListForMap(unit, isEditMode, view);


            var mobileWithState = new TMobileWithState(unit, (IGetFX)this, view, TLeefZIndex.OVER);
            unit.UnitClientData.MobileUnit(view).AddSon(mobileWithState);
            mobileWithState.Launch();
        }

        public override Common.Geom.TColor GetColorForMinimap(TUnit unit, out Common.Lib.TMinimapDescriptor minimapDescriptor)
        {
            // No minimap descriptor is given; the color is derived from the template's DetectFX.
            minimapDescriptor = null; return GetColorFromFX(UnitTemplateData.DetectFX, TLoaderSingleton.GetSingleton().RessourceLoader);
        }

        public override void Init(Common.Unit.TUnitType unitType)
        {
            base.Init(unitType);

            // unitType must be a TUnitTemplateDestructibleOneShotTrap, or land is null and the
            // next access throws.
            TUnitTemplateDestructibleOneShotTrap land = unitType as TUnitTemplateDestructibleOneShotTrap;

            // These commands are fetched once here rather than per unit. Detect goes through
            // GetFX_IFP and its Command, while pre-shoot and post-shoot use GetFX.
            AddFX(land.StateDetect,
                TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(land.UnitTemplateData.DetectFX, (IOnFXLoaded)null).Command);


            AddFX(land.StatePreShoot, TLoaderSingleton.GetSingleton().RessourceLoader.GetFX(land.UnitTemplateData.ShootFX.PreShootFX));
            AddFX(land.StatePostShoot, TLoaderSingleton.GetSingleton().RessourceLoader.GetFX(land.UnitTemplateData.ShootFX.PostShootFX));
        }
        #endregion
    }
}
