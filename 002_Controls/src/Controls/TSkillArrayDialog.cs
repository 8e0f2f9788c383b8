/*
 * Modal dialog that shows the avatar's skills and can reset them for gold. Draw rebuilds the
 * controls, including a TSkillArray over a TODX clone of the characteristics rather than the
 * avatar's own object. Clicking a level opens TSkillDetailDialog. OnReset either asks for
 * confirmation or, when gold is short, opens TBuyGoldDialog. OnConfirm replaces the
 * characteristics with a clone whose SkillList is cleared, takes the price in gold, logs the
 * transaction, closes, and then opens TNewSkillDialog.
 */
using Common.Avatar;
using Common.ODX;
using Common.Unit;
using Player;
using Player.Avatar;
using UnityEngine;

namespace Controls
{
    public class TSkillArrayDialog : TDialogModal
    {
        TAvatarContainer m_AvatarContainer;

		public TSkillArrayDialog (TScene scene,TAvatarContainer avatarContainer) : base (scene)
        {
            m_AvatarContainer = avatarContainer;
            Draw();
        }

        public void Draw()
        {
			// Clearing first lets the public Draw run again without piling duplicate controls onto
			// the modal.
			Modal.ClearControls();

			Rect rectAll = InGameGUI.THelperRect.CreateRect(0.2f,0,0.5f,0.75f);

			AddControl(new TLabel(InGameGUI.THelperRect.SubRect(rectAll,0,0,1,0.06f),Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue (true, "Skills")));

			Rect rectTable = InGameGUI.THelperRect.SubRect(rectAll,0,0.15f,1,0.7f);
			Rect rectTitleCell = InGameGUI.THelperRect.SubRect(rectAll,0,0.07f,1,0.78f);
			// The box and the "Active" label cover the left two thirds of the table area, and
			// "Passive" covers the last third.
			AddControl(new TBox(InGameGUI.THelperRect.SubRect(rectTitleCell, 0, 0, 0.6667f, 1)));
			AddControl(new TLabel(InGameGUI.THelperRect.SubRect(rectAll, 0, 0.07f, 0.6667f, 0.06f), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Active")));
			AddControl(new TLabel(InGameGUI.THelperRect.SubRect(rectAll, 0.6667f, 0.07f, 0.3333f , 0.06f),Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue (true, "Passive")));

			TCaracteristics workingCaracteristic = TODX.GetSingleton().Clone(m_AvatarContainer.Caracteristics);
			// The array is passed false for highlighting, so this dialog never marks the next
			// buyable level.
			AddControl(new TSkillArray(rectTable, m_AvatarContainer, workingCaracteristic,(bonusAndSkillType,skillLevel)=>
						{
							new TSkillDetailDialog(Player.TScene.CurrentScene,bonusAndSkillType,skillLevel);
						},false));

			// The price, Reset and Close controls form one row, added only when more than one
			// skill point has been spent.
			if (m_AvatarContainer.Caracteristics.SkillValuesAlreadyIncreased (true) > 1) {
				AddControl (new TTextAndPrice (InGameGUI.THelperRect.SubRect (rectAll, 0, 0.9f, 0.33f, 0.1f), null, Message.Ressource.TConst.GetSingleton().GetConstCampaign(Player.TStorageSingleton.GetSingleton().IdCampaign).PriceResetSkills, false, false));
				TButton buttonReset;
				AddControl(buttonReset = new TButton(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(rectAll, 0.34f, 0.9f, 0.32f, 0.1f)), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue (true, "Reset"), OnReset));

				AddControl(new TButton(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(rectAll, 0.67f, 0.9f, 0.32f, 0.1f)), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue (true, "Close"), Close));
			}
			Modal.CenterAllControl(true);

        }

        public void OnReset()
        {
			// Having exactly the price in gold is enough.
			if(m_AvatarContainer.Equipment.Gold>=Message.Ressource.TConst.GetSingleton().GetConstCampaign(Player.TStorageSingleton.GetSingleton().IdCampaign).PriceResetSkills)
			{
				new TYesNoDialog(Modal.Scene,
					Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue (true, "Are you sure you want to reset your skills?"),
					true,
					Message.Ressource.TConst.GetSingleton().GetConstCampaign(Player.TStorageSingleton.GetSingleton().IdCampaign).PriceResetSkills,
					false,
					"OK",
					"Cancel",OnConfirm);
			}
			else
			{
				new TBuyGoldDialog (Player.TScene.CurrentScene, m_AvatarContainer, false);
			}
        }

		void OnConfirm(bool isYes)
		{
			if (isYes) {
				// The clone is changed and then installed with SetCaracteristics, instead of
				// changing the avatar's current object.
				TCaracteristics newCaracteristics = TODX.GetSingleton().Clone(m_AvatarContainer.Caracteristics);
				newCaracteristics.SkillList = null;

				TBonusAndSkillArray bonusAndSkillCategoryListForAvatar = null;
				Client.Loader.TUnitTypeCacheElement infoFromUnitTypeId = Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(m_AvatarContainer.GetAvatarStaticInfo().IdUnitTypeVer, null);
				bool bIsAvatar = infoFromUnitTypeId.GetOrCreateUnitType().IsAvatar(out bonusAndSkillCategoryListForAvatar);

				m_AvatarContainer.SetCaracteristics(newCaracteristics);
				// Removes the reset price in gold from a clone of the equipment, then installs
				// that clone.
				TEquipment currentEquipment = m_AvatarContainer.Equipment.CloneAndRemoveArtifact(new Common.Avatar.TArtifactInstance(Common.Avatar.TArtifactConst.GOLD),Message.Ressource.TConst.GetSingleton().GetConstCampaign(Player.TStorageSingleton.GetSingleton().IdCampaign).PriceResetSkills);
				m_AvatarContainer.SetEquipment(currentEquipment);

				{
					// The transaction is tagged with SKILL_RESET and the price; the unit type,
					// location and level fields are sent as zero.
					Message.Avatar.TMessageLogAvatarTransactionAsync messageLogAvatarTransaction = new Message.Avatar.TMessageLogAvatarTransactionAsync();
					messageLogAvatarTransaction.IdArtifactOrZero=Common.Avatar.TArtifactConst.SKILL_RESET;
					messageLogAvatarTransaction.IdUnitTypeVerOrZero=0;
					messageLogAvatarTransaction.IdAvatar=m_AvatarContainer.IdOrZero;
					messageLogAvatarTransaction.Location=0;
					messageLogAvatarTransaction.Price=Message.Ressource.TConst.GetSingleton().GetConstCampaign(Player.TStorageSingleton.GetSingleton().IdCampaign).PriceResetSkills;
					messageLogAvatarTransaction.Level=0;
				
					TStorageSingleton.GetSingleton().FireMessageAsync (messageLogAvatarTransaction);
				}

				// The new-skill dialog is created inside the callback given to TScene.Dispatch_IFN
				// after this dialog has closed, using this dialog's scene.
				Close();

				TScene.Dispatch_IFN (true, () => {
					new TNewSkillDialog (Modal.Scene, m_AvatarContainer);
				});
			}
		}
    }
}
