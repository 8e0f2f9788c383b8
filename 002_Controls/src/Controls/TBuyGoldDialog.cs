/*
 * Lets the player buy gold for an avatar through a server action priced in diamonds or gold. The
 * constructor shows one line for each server action in the received config that adds gold and
 * applies to any campaign or to the current one. Selecting a line stores the action, shows its
 * diamond price and enables Buy. OnBuy checks the avatar and the balance, then either sends a
 * TMessageExecuteServerAction with the scene GUI disabled or opens another buy dialog.
 * OnMessageReceived applies the reply, refreshes the balances, re-enables the GUI and closes the
 * dialog.
 */
using Common.Protocol;
using Common.World;
using InGameGUI;
using Loader;
using Message.Action;
using Player;
using Player.Avatar;
using System;
using UnityEngine;

namespace Controls
{
	public class TBuyGoldDialog : TDialogModal, IOnMessageReceived
	{
		public TBuyGoldDialog(TScene scene, TAvatarContainer avatarContainer, bool isVolontary) : base(scene, EQuantityStyle.Visible, EQuantityStyle.WithPlus, false, false, avatarContainer)
		{
			m_AvatarContainer = avatarContainer;
			int num = 0;
			// The first pass counts the actions so that GridRect can size a num by 1 grid in the
			// second pass; both loops must use the same filter. An IdCampaignOrZero of 0 marks an
			// action that is valid in any campaign.
			foreach (TServerAction serverAction in TStorageSingleton.GetSingleton().MessageGetConfigReceived.ServerActionList)
			{
				if ((serverAction.IdCampaignOrZero == 0 || serverAction.IdCampaignOrZero == TStorageSingleton.GetSingleton().IdCampaign) && serverAction.ServerAction is TServerActionActionAddGoldToAvatar)
				{
					num++;
				}
			}
			int num2 = 0;
			foreach (TServerAction serverAction2 in TStorageSingleton.GetSingleton().MessageGetConfigReceived.ServerActionList)
			{
				if ((serverAction2.IdCampaignOrZero == 0 || serverAction2.IdCampaignOrZero == TStorageSingleton.GetSingleton().IdCampaign) && serverAction2.ServerAction is TServerActionActionAddGoldToAvatar)
				{
					// The gold amount shown on each line is read from the action's gold-adding
					// payload.
					TFastBuyGoldLine control = new TFastBuyGoldLine(THelperRect.GridRect(THelperRect.CreateRect(0.1f, 0.3f, 0.83f, 0.4f), num, 1, 0.01f, num2, 0), serverAction2, m_AvatarContainer, new Action<TServerAction>(OnSelected), (serverAction2.ServerAction as TServerActionActionAddGoldToAvatar).Amount);
					AddControl(control);
					num2++;
				}
			}
			if (isVolontary)
			{
				TLabel tlabel = new TLabel(THelperRect.CreateRect(0.3f, 0.2f, 0.45f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Buy Gold?", new object[0]));
				AddControl(tlabel);
			}
			else
			{
				TLabel control2 = new TLabel(THelperRect.CreateRect(0.3f, 0.2f, 0.45f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "You don't have enough Golds. Do you want to buy some?", new object[0]));
				AddControl(control2);
			}
			m_ButtonBuy = new TButton(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.4f, 0.75f, 0.2f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Buy", new object[0]), delegate()
			{
				OnBuy();
			});
			AddControl(m_ButtonBuy);
			m_ButtonBuy.IsEnabled = false;
			AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.61f, 0.75f, 0.2f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Close", new object[0]), delegate()
			{
				Close();
			}));
			Modal.CenterAllControl(true);
		}

		private void OnSelected(TServerAction serverAction)
		{
			m_ServerAction = serverAction;
			// The previous price display is removed, so a new selection does not stack another one
			// on top of it.
			if (m_TextAndPrice != null)
			{
				RemoveControl(m_TextAndPrice);
			}
			// Only PriceDiamond is shown here, even for actions that are priced in gold.
			m_TextAndPrice = new TTextAndPrice(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.2f, 0.75f, 0.15f, 0.1f)), null, m_ServerAction.PriceDiamond, true, false);
			AddControl(m_TextAndPrice);
			m_ButtonBuy.IsEnabled = true;
		}

		private void OnBuy()
		{
			// Buying requires a persistent avatar unless the action does not use one; otherwise,
			// the click does nothing.
			if (m_AvatarContainer.IsPersistent || m_ServerAction.IsAvatarUseless)
			{
				// A positive diamond price takes precedence, and the gold price is checked only
				// when the diamond price is 0 or less. For example, PriceDiamond 50 with 30
				// diamonds opens the diamond dialog instead of sending.
				if (m_ServerAction.PriceDiamond > 0)
				{
                    if (m_ServerAction.PriceDiamond <= TStorageSingleton.GetSingleton().UserData.Diamond)
					{
						// The scene GUI stays disabled until OnMessageReceived gets the reply.
						Modal.Scene.IsGUIDisabled = true;
						TMessageExecuteServerAction message = new TMessageExecuteServerAction();
						message.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
						message.AvatarIdOrZero = m_AvatarContainer.IdOrZero;
						message.EquipmentOrNull = m_AvatarContainer.Equipment;
						// The action is identified to the server by its position in the config's
						// ServerActionList, not by the object itself.
						message.ServerActionId = TStorageSingleton.GetSingleton().MessageGetConfigReceived.ServerActionList.IndexOf(m_ServerAction);
						TStorageSingleton.GetSingleton().SendDataAsync(this, message);
					}
					else
					{
						new TBuyDiamondDialog(TScene.CurrentScene, m_AvatarContainer, false);
					}
				}
				else if (m_ServerAction.PriceGold <= m_AvatarContainer.Gold)
				{
					Modal.Scene.IsGUIDisabled = true;
					TMessageExecuteServerAction message2 = new TMessageExecuteServerAction();
					message2.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
					message2.AvatarIdOrZero = m_AvatarContainer.IdOrZero;
					message2.EquipmentOrNull = m_AvatarContainer.Equipment;
					message2.ServerActionId = TStorageSingleton.GetSingleton().MessageGetConfigReceived.ServerActionList.IndexOf(m_ServerAction);
					TStorageSingleton.GetSingleton().SendDataAsync(this, message2);
				}
				else
				{
					new TBuyGoldDialog(TScene.CurrentScene, m_AvatarContainer, false);
				}
			}
		}

		public void OnMessageReceived(TMessage message)
		{
			if (message is TMessageExecuteServerAction)
			{
				TMessageExecuteServerAction tmessageExecuteServerAction = message as TMessageExecuteServerAction;
				// The avatar's equipment is replaced only when the reply carries it.
				if (tmessageExecuteServerAction.EquipmentOrNull != null)
				{
					m_AvatarContainer.SetEquipment(tmessageExecuteServerAction.EquipmentOrNull);
				}
				// The diamond balance and user credit are refreshed before the GUI is re-enabled
				// and the dialog closes.
				TStorageSingleton.GetSingleton().UserData.ReLoadDiamond();
				TStorageSingleton.GetSingleton().UpdateUserCredit();
				Modal.Scene.IsGUIDisabled = false;
				// Any TMessageExecuteServerAction reply counts as a gold purchase for
				// achievements; other message types are ignored.
				TStorageSingleton.GetSingleton().AchievementEngine.OnGoldBought(TStorageSingleton.GetSingleton().AchievementUserData);
				Close();
			}
		}

		private TAvatarContainer m_AvatarContainer;

		private TTextAndPrice m_TextAndPrice;

		private TServerAction m_ServerAction;

		private TButton m_ButtonBuy;
	}
}
