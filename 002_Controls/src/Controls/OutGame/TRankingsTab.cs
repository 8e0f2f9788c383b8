/*
 * Builds a rankings tab that either asks the player for a user name or shows that name beside a
 * paid name reset and a grid of statistic buttons. The statistics list is cached in a static field
 * shared by every instance. While the cache is null, the constructor requests it and draws nothing
 * until OnMessageReceived stores the reply and calls Draw. Draw clears and rebuilds every control,
 * so it runs again after each change to the login or the list. The login is also updated locally
 * at once, so the layout switches without waiting for the server.
 */
using System;
using Common.Geom;
using Common.Protocol;
using Common.World;
using Player;
using UnityEngine;
using Message.Ressource;
using Message.User;
using InGameGUI;
using Canvas;
using Common.Generic;

namespace Controls.OutGame
{
	public class TRankingsTab : TTab, IOnMessageReceived
	{
		/// <summary>
		/// Diamond cost of a name reset, shown in the price widget and dialog and used in both the
		/// balance check and the spend message.
		/// </summary>
		private static int PRICE_RESET = 10;
		private TTextArea m_TextArea;
		/// <summary>
		/// Static, so a list fetched once serves all later instances; null means not fetched yet.
		/// </summary>
		private static TList<TMsgStructStatistics> m_ListStatistics;
		/// <summary>
		/// Invoked by Cancel; whoever creates the tab must assign it, since invoking a null
		/// delegate throws NullReferenceException.
		/// </summary>
		public Action ActionToClose;

		public TRankingsTab (Rect rect) : base (rect)
		{
			if (m_ListStatistics == null)
			{
				TMessageGetStatisticsList msgGetStatisticsList = new TMessageGetStatisticsList ();
				msgGetStatisticsList.IdCampaign = TStorageSingleton.GetSingleton ().IdCampaign;
				TStorageSingleton.GetSingleton ().SendDataAsync (this, msgGetStatisticsList);
			}
			else 
			{
				Draw ();
			}
		}

		private void Draw ()
		{
			// Draw is called repeatedly, so the previous layout's controls are removed first.
			ClearControls ();

			// Only the name-entry layout creates the text area; OnOK is reachable only from that
			// layout.
			m_TextArea = null;

			// A login equal to the device identifier is the default name set by a reset, so the
			// player is asked for a real name.
			if (TStorageSingleton.GetSingleton ().MsgStructUserDetail.Login == SystemInfo.deviceUniqueIdentifier)
			{
				AddControl (new TLabel (THelperRect.SubRect (MyRect, 00.00f, 00.00f, 1.00f, 0.50f), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "In order to view your rankings, you must enter a user name:")));
				Rect textArea = THelperRect.SubRect (MyRect, 0.20f, 0.60f, 0.60f, 0.10f);
				AddControl (new TColoredArea (THelperRect.Grow (textArea, 2.00f), TColor.White) { IsHighlightable = true });
				m_TextArea = new TTextArea (textArea, string.Empty);
				AddControl (m_TextArea);

				AddControl (new TButton (THelperRect.CreateButtonRect (THelperRect.SubRect (MyRect, 0.10f, 0.80f, 0.30f, 0.10f)), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "OK"), OnOK));
				AddControl (new TButton (THelperRect.CreateButtonRect (THelperRect.SubRect (MyRect, 0.60f, 0.80f, 0.30f, 0.10f)), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Cancel"), OnCancel));
			}
			else
			{
				AddControl (new TLabel (THelperRect.SubRect (MyRect, 00.00f, 00.00f, 0.20f, 0.10f), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "PLAYER:"), "LeftAlignedText"));
				AddControl (new TLabel (THelperRect.SubRect (MyRect, 00.20f, 00.00f, 0.30f, 0.10f), TStorageSingleton.GetSingleton ().MsgStructUserDetail.Login, "CursedText"));
				// The price, image, transparent button and "Change" label share the same
				// rectangle, so a click anywhere on the image area triggers OnReset.
				AddControl (new TTextAndPrice (THelperRect.SubRect (MyRect, 00.50f, 00.00f, 0.25f, 0.10f), null, PRICE_RESET, true, false));
				AddControl (new TImageViewer (THelperRect.SubRect (MyRect, 00.75f, 00.00f, 0.25f, 0.10f), TConst.GetSingleton ().Image.OutGameGUI.ShopReset) { IsHighlightable = true });
				AddControl (new TButton (THelperRect.SubRect (MyRect, 00.75f, 00.00f, 0.25f, 0.10f), TImageConst.Transparent, OnReset));
				AddControl (new TLabel (THelperRect.SubRect (MyRect, 00.75f, 00.00f, 0.25f, 0.10f), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Change")));

				// Grid of statistics:
				if (m_ListStatistics != null)
				{
					// Background
					Rect rectGridBackground = THelperRect.SubRect (MyRect, 00.00f, 00.15f, 1.00f, 0.85f);
					AddControl (new TBox (rectGridBackground));
					// Rect grid:
					Rect rectGrid = THelperRect.SubRect (MyRect, 00.00f, 00.16f, 1.00f, 0.83f);
					// Rows needed for two columns, rounded up: 5 statistics give 5/2 + 5%2 = 3
					// rows.
					int nbByColumn = m_ListStatistics.Count / 2 + (m_ListStatistics.Count % 2);
					for (int i = 0; i < m_ListStatistics.Count; i ++)
					{
						TMsgStructStatistics msgStructStatistics = m_ListStatistics [i];
						// Items fill row by row: i%2 is the column and i/2 the row, so item 4
						// lands in column 0, row 2.
						Rect rectButton = THelperRect.GridRect (rectGrid, 2, nbByColumn, 0.01f, i % 2, i / 2);
						// The lambda captures the variable declared inside the loop body, so each
						// button keeps its own statistic.
						AddControl (new TButton (rectButton, Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, msgStructStatistics.Name), () => OnStatisticSelected (msgStructStatistics)));
					}
				}
			}
		}

		private void OnStatisticSelected (TMsgStructStatistics msgStructStatistics)
		{
			TRankingDetailTab dialog = new TRankingDetailTab (THelperRect.CreateRect (0.10f, 0.20f, 0.80f, 0.70f), msgStructStatistics);
			new TTabDialog (TScene.CurrentScene, dialog);
		}

		private void OnReset ()
		{
			// OnConfirmReset receives the answer; the dialog also shows PRICE_RESET.
			new TYesNoDialog (TScene.CurrentScene, Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Are you sure you want to reset your user name?"), true, PRICE_RESET, true, "OK", "Cancel", OnConfirmReset);
		}

		private void OnConfirmReset (bool isYes)
		{
			if (isYes)
			{
				// The balance is checked against local data; when too low, a buy-diamond dialog
				// opens instead.
				if (PRICE_RESET <= TStorageSingleton.GetSingleton ().UserData.Diamond)
				{
					TMessageSpendUserDiamond msgSpendUserDiamond = new TMessageSpendUserDiamond ();
					msgSpendUserDiamond.AvatarId = 0;
					msgSpendUserDiamond.Diamond = PRICE_RESET;
					msgSpendUserDiamond.IdCampaign = TStorageSingleton.GetSingleton ().IdCampaign;
					msgSpendUserDiamond.UserId = TStorageSingleton.GetSingleton ().UserAuth.UserId;
					msgSpendUserDiamond.TargetProductType = TTargetProductTypeConst.CHANGE_NAME;
					msgSpendUserDiamond.TargetProductIndex = 0;
					// Spend and rename requests are sent back to back without waiting for either
					// reply; the spend reply is handled in OnMessageReceived.
					TStorageSingleton.GetSingleton ().SendDataAsync (this, msgSpendUserDiamond);
		
					TMessageSetUserName msgSetUserName = new TMessageSetUserName ();
					msgSetUserName.IdCampaign = TStorageSingleton.GetSingleton ().IdCampaign;
					msgSetUserName.Name = SystemInfo.deviceUniqueIdentifier; // Back to default name
					TStorageSingleton.GetSingleton ().SendDataAsync (this, msgSetUserName);
					// Updating the login locally makes the Draw below switch to the name-entry
					// layout.
					TStorageSingleton.GetSingleton ().MsgStructUserDetail.Login = SystemInfo.deviceUniqueIdentifier;
					
					Draw ();
				}
				else 
				{
					new TBuyDiamondDialog (TScene.CurrentScene, null, false);
				}
			}
		}

		private void OnOK ()
		{
			// Null or empty input is ignored and the entry layout stays.
			if (m_TextArea.Text != null && m_TextArea.Text != string.Empty)
			{
				TMessageSetUserName msgSetUserName = new TMessageSetUserName ();
				msgSetUserName.IdCampaign = TStorageSingleton.GetSingleton ().IdCampaign;
				msgSetUserName.Name = m_TextArea.Text;
				TStorageSingleton.GetSingleton ().SendDataAsync (this, msgSetUserName);
				// Once the login differs from the device identifier, Draw shows the statistics
				// layout and the cached grid.
				TStorageSingleton.GetSingleton ().MsgStructUserDetail.Login = m_TextArea.Text;

				Draw ();
			}
		}

		private void OnCancel ()
		{
			ActionToClose ();
		}

		public void OnMessageReceived (TMessage message)
		{
			if (message is TMessageSpendUserDiamond)
			{
				// After a spend reply, the diamond balance is reloaded.
				TStorageSingleton.GetSingleton ().UserData.ReLoadDiamond ();
			}
			else if (message is TMessageGetStatisticsList)
			{
				TMessageGetStatisticsList msgGetStatisticsList = message as TMessageGetStatisticsList;
				// Stored in the static cache, so later tabs draw without a request.
				m_ListStatistics = msgGetStatisticsList.List;
				Draw ();
			}
		}
	}
}
