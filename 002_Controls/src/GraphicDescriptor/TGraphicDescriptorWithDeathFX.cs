/*
 * Adds client-side reactions to the typed graphic descriptor for template-based units. It reports
 * a death FX id and may open a one-time dialog when the campaign's random unit is built on the
 * map. It also turns free values sent for a unit into FX, dialogs or client state. SetFreeValue
 * runs the base handling first, then dispatches on the runtime type of the free value. Both
 * one-time tutorials follow the same steps: read the stored user config, clone it or create a new
 * one, set a flag, save it, then open the dialog.
 */
using Common.Base;
using Common.ODX;
using Common.Geom;
using Common.Unit;
using Message.Unit;
using Common.CommandBase;
using Common.Generic;
using Message.Ressource;
using Common.Helper;
using Common.RealTime;
using Message.Map;
using Player;
using Message.User;
using Client.View;
using Message.Image;
using Loader;

namespace GraphicDescriptor
{
	public class TGraphicDescriptorWithDeathFX<T> : Player.UnitType.TGraphicDescriptorWithType<T>
		where T : TUnitTemplateData

	{
		public TGraphicDescriptorWithDeathFX()
		{
		}

		/// <summary>
		/// Returns DeathFX only when the unit type comes from a template whose data is a
		/// TUnitTemplateDataWithPV. A non-template type, null data or any other data class gives 0.
		/// </summary>
		public override int GetDeathFX()
		{
			if ((this.UnitType as TCommonUnitTypeFromTemplate)?.GetUnitTemplateData() is UnitTemplate.UnitType.TUnitTemplateDataWithPV)
			{
				return ((this.UnitType as TCommonUnitTypeFromTemplate).GetUnitTemplateData() as UnitTemplate.UnitType.TUnitTemplateDataWithPV).DeathFX;
			}
			else
			{
				return 0;
			}
		}

        public override void CreateMobileListForMap(TUnit unit, bool isEditMode, TView view)
        {
            base.CreateMobileListForMap(unit, isEditMode, view);

            if (this.UnitType is TCommonUnitTypeFromTemplate)
            {
                TCommonUnitTypeFromTemplate type = this.UnitType as TCommonUnitTypeFromTemplate;

				// Applies only when the campaign's RandomUnit is non-zero and equals this
				// template's IdUnitTypeVer. A RandomUnit of 0 turns the check off for every unit.
				if (TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).RandomUnit != 0 &&
					type != null &&
					type.GetUnitTemplateData() != null &&
					type.GetUnitTemplateData().IdUnitTypeVer == TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).RandomUnit)
				{
					// A missing config counts as the tutorial not yet seen.
					if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull == null || !TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.NoMoreChickenTuto)
					{
						TMsgStructUserConfig newMsgStructUserConfig;
						if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull != null)
						{
							// The stored config is cloned rather than edited in place. The copy,
							// with NoMoreChickenTuto set, is saved before the dialog opens, so
							// later calls find the flag and skip it.
							newMsgStructUserConfig = TODX.GetSingleton().Clone(TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull);
						}
						else
						{
							newMsgStructUserConfig = new TMsgStructUserConfig();
						}
						newMsgStructUserConfig.NoMoreChickenTuto = true;
						TStorageSingleton.GetSingleton().SetMsgStructUserConfig(newMsgStructUserConfig);
						new Controls.TFirstChickenDialog(TScene.CurrentScene);
					}
				}
            }
        }

        public override void Init(TUnitType unitType)
		{
			base.Init(unitType);
		}

		public override void SetFreeValue(TUnit unit, TSuper freeValue)
		{
			base.SetFreeValue(unit, freeValue);

			if (freeValue is TFreeValuePVChange)
			{
				int deltaPV = (freeValue as TFreeValuePVChange).DeltaPV;
				// A zero or negative delta asks the unit's client data to scan now. A positive
				// delta adds nothing here.
				if (deltaPV <= 0)
				{
					unit.UnitClientData.ForceScanNow_IFP();
				}
			}
			else if (freeValue is TFreeValueLevelUp)
			{
				TFreeValueLevelUp levelUp = freeValue as TFreeValueLevelUp;

				// Only level-ups without a weapon XP category play the global level-up FX.
				// NewLevel 10 opens TNewTierDialog with 2, NewLevel 20 opens it with 3, and other
				// levels open no dialog.
				if (levelUp.WeaponXPCategory == null)
				{
					TCommand command = TLoaderSingleton.GetSingleton().RessourceLoader.GetFX(TConst.GetSingleton().FX.LevelUpGlobal);
					unit.World.WorldClientData.PlayFX_IFP(command, unit.Position2D, new TVector2D(1, 0), 1, new TVector2D(1, 1), unit.People);

					if (levelUp.NewLevel == 10)
					{
						new Controls.TNewTierDialog(Player.TScene.CurrentScene, 2);
					}
					else if (levelUp.NewLevel == 20)
					{
						new Controls.TNewTierDialog(Player.TScene.CurrentScene, 3);
					}
				}
			}
			else if (freeValue is UnitTemplate.UnitType.TFreeValueFXOnUnit)
			{
				// Plays at the unit's 2D position with direction (1, 0), factor 1 and scale (1,
				// 1), like the level-up and critical FX. Only the FX id comes from the free value.
				TCommand command = TLoaderSingleton.GetSingleton().RessourceLoader.GetFX((freeValue as UnitTemplate.UnitType.TFreeValueFXOnUnit).IdFXVer);
				unit.World.WorldClientData.PlayFX_IFP(command, unit.Position2D, new TVector2D(1, 0), 1, new TVector2D(1, 1), unit.People);
			}
			else if (freeValue is TFreeValueCritical)
			{
				TCommand command = TLoaderSingleton.GetSingleton().RessourceLoader.GetFX(TConst.GetSingleton().FX.Critical);
				unit.World.WorldClientData.PlayFX_IFP(command, unit.Position2D, new TVector2D(1, 0), 1, new TVector2D(1, 1), unit.People);
			}
			else if (freeValue is TFreeValueLastThink)
			{
				// Copies the game time carried by the free value into the unit's last-think date.
				unit.UnitClientData.DateLastThink = (freeValue as TFreeValueLastThink).GameTime;
			}
			else if (freeValue is TFreeValueFXOnGround)
			{
				TCommand command = TLoaderSingleton.GetSingleton().RessourceLoader.GetFX((freeValue as TFreeValueFXOnGround).IdFXVer);
				// Unlike the other FX branches, this one plays at the position carried by the free
				// value, not at the unit.
				unit.World.WorldClientData.PlayFX_IFP(command, (freeValue as TFreeValueFXOnGround).Position, new TVector2D(1, 0), 1, new TVector2D(1, 1), unit.People);
			}
			else if (freeValue is TFreeValueEnemyKilled)
			{
				if (unit.World.WorldClientData.People == unit.People)
				{
				}
			}
			else if (freeValue is TFreeValueRooted)
			{
				this.DrawTutorialRootDialog_IFN();
			}
		}

		/// <summary>
		/// Opens the root tutorial only when the stored config is missing or NoMoreRootTuto is
		/// false. The flag is saved on a cloned or new config before the dialog opens, so later
		/// rooted events skip it.
		/// </summary>
		private void DrawTutorialRootDialog_IFN()
		{
			if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull == null || !TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.NoMoreRootTuto)
			{
				TMsgStructUserConfig newMsgStructUserConfig;
				if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull != null)
				{
					newMsgStructUserConfig = TODX.GetSingleton().Clone(TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull);
				}
				else
				{
					newMsgStructUserConfig = new TMsgStructUserConfig();
				}
				newMsgStructUserConfig.NoMoreRootTuto = true;
				TStorageSingleton.GetSingleton().SetMsgStructUserConfig(newMsgStructUserConfig);
				new Controls.TTutorialDialog(Player.TScene.CurrentScene, TConst.GetSingleton().Image.Unit.RootIcon, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Root"), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Root_Doc"));
			}
		}
	}
}
