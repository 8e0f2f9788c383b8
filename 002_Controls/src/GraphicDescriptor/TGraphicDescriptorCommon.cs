/*
 * Generic base for unit descriptors that sits between TGraphicDescriptorWithDeathFX and concrete
 * descriptors. It adds two helpers that show the stun or mesmerize tutorial dialog at most once,
 * recording this in the stored user config. Subclasses call them while building state FX.
 */
using Client.View;
using Common.Generic;
using Common.Geom;
using Common.Unit;
using Controls;
using Loader;
using Player;
using Player.Helper;
using Player.UnitType;
using Message.Ressource;
using Message.Unit;
using Message.User;


namespace GraphicDescriptor
{
	public class TGraphicDescriptorCommon<T> : TGraphicDescriptorWithDeathFX<T>
        where T : TUnitTemplateData
	{
		#region Methods
		#region Refresh

		/// <summary>
		/// Returns the base class's selection list unchanged.
		/// </summary>
		public override TList<TMobile> CreateMobileListForSelection(TUnit unit, bool isEditMode, TView view)
		{
            TList<TMobile> unitMobileList = base.CreateMobileListForSelection(unit, isEditMode, view);

			return unitMobileList;
		}

        protected void DrawTutorialStunDialog_IFN()
        {
            // The dialog is due when there is no stored user config yet, or when its
            // NoMoreStunTuto flag is still false.
            if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull == null || !TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.NoMoreStunTuto)
            {
                // The stored config is not changed in place. A clone, or a fresh config when none
                // exists, gets the flag set and is then stored with SetMsgStructUserConfig, so
                // later calls skip the dialog.
                var cloneConfig = TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull == null ? new TMsgStructUserConfig() : Common.ODX.TODX.GetSingleton().Clone(TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull);
                cloneConfig.NoMoreStunTuto = true;
                TStorageSingleton.GetSingleton().SetMsgStructUserConfig(cloneConfig);
                // The dialog is only constructed and not kept; its title and text come from the
                // "Stun" and "Stun_Doc" localization keys.
                new TTutorialDialog(TScene.CurrentScene, TConst.GetSingleton().Image.Unit.StunIcon, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Stun"), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Stun_Doc"));
            }
        }
        protected void DrawTutorialMezDialog_IFN()
        {
            
            // This follows the same once-only pattern as the stun tutorial, but reads and sets
            // NoMoreMezTuto and uses the mez icon and the "Mesmerize" keys.
            if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull == null || !TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.NoMoreMezTuto)
            {
                var cloneConfig = TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull == null ? new TMsgStructUserConfig() : Common.ODX.TODX.GetSingleton().Clone(TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull);
                cloneConfig.NoMoreMezTuto = true;
                TStorageSingleton.GetSingleton().SetMsgStructUserConfig(cloneConfig);
                new TTutorialDialog(TScene.CurrentScene, TConst.GetSingleton().Image.Unit.MezIcon, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Mesmerize"), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Mesmerize_Doc"));
            }
        }


		#endregion
		#endregion
	}
}
