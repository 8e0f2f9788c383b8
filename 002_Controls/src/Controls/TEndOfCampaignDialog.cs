/*
 * Modal dialog shown after the campaign is beaten on the hardest mode: it congratulates the
 * player, shows a diamond reward, and closes with one button. Building the dialog also sends a
 * diamond request for the avatar and campaign. Any reply reloads the user's diamond count.
 */
using Common.Avatar;
using Common.Protocol;
using Common.World;
using InGameGUI;
using Loader;
using Message.Ressource;
using Message.User;
using Player;
using UnityEngine;

namespace Controls
{
	public class TEndOfCampaignDialog : TDialogModal, IOnMessageReceived
	{
		public TEndOfCampaignDialog(TScene scene, TAvatar avatar) : base(scene)
		{
			// All labels are placed relative to this rect, which covers 0.5 by 0.6 of the screen
			// starting at 0.3, 0.3.
			Rect l_Rect = THelperRect.CreateRect(0.3f, 0.3f, 0.5f, 0.6f);
			int l_Price = 20;//arbitrary
			Modal.AddControl(new TLabel(THelperRect.SubRect(l_Rect, 0, 0, 1, 0.3f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Congratulations! You have defeated the Lord of Darkness in {0} mode with {1}.", TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Hard"), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, avatar.AvatarStaticInfo.NameToTranslate))));
			Modal.AddControl(new TLabel(THelperRect.SubRect(l_Rect, 0, 0.4f, 0.5f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "You deserve")));
			Modal.AddControl(new TLabel(THelperRect.SubRect(l_Rect, 0, 0.55f, 1, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "You should try other Avatars now...")));
			
			// Shows the same amount that the request below carries, as a diamond price.
			Modal.AddControl(new TTextAndPrice(THelperRect.SubRect(l_Rect, 0.5f, 0.4f, 0.5f, 0.1f), null, l_Price, true, false));

			Modal.AddButtonClose(THelperRect.CreateButtonRect(THelperRect.SubRect(l_Rect, 0.26f, 0.67f, 0.48f, 0.15f)), "Close");
			// Centering runs after all controls are added so that every one of them is moved.
			Modal.CenterAllControl(true);
			TMessageSpendUserDiamond l_SpendDiamond = new TMessageSpendUserDiamond();
			l_SpendDiamond.AvatarId = avatar.Id;
			// With the price at 20, the request carries a Diamond value of -20, tagged with the
			// nightmare-completed product type and index 0.
			l_SpendDiamond.Diamond = -l_Price;
			l_SpendDiamond.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
			l_SpendDiamond.UserId = TStorageSingleton.GetSingleton().UserAuth.UserId;
			l_SpendDiamond.TargetProductIndex = 0;
			l_SpendDiamond.TargetProductType = TTargetProductTypeConst.CAMPAIGN_NIGHTMARE_COMPLETED;
			TStorageSingleton.GetSingleton().SendDataAsync(this, l_SpendDiamond);
		}

		/// <summary>
		/// The message is not inspected; whatever the reply, the diamonds are reloaded.
		/// </summary>
		public void OnMessageReceived(TMessage message)
		{
			//user's gold and diamond has changed
			TStorageSingleton.GetSingleton().UserData.ReLoadDiamond();
		}
	}
}
