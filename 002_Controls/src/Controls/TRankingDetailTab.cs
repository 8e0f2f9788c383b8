/*
 * Shows a paged leaderboard for one statistic, with a period choice of 0 (today), 1 (week) or 2
 * (all-time) and Top, Previous, Next and My Rank buttons. Each action sets the page, period or
 * near-user flag and calls Update. Update disables the inputs, sends a TMessageGetStatistics
 * request and removes the old rows. OnMessageReceived adopts the page index from the reply, writes
 * rank/total, re-enables the buttons that apply and adds a header plus one line per entry. While a
 * request is pending, OnGUI blinks a loading text.
 */
using System;
using Common.Protocol;
using UnityEngine;
using Message.User;
using InGameGUI;
using Common.Geom;
using Common.World;
using Player;
using Common.Generic;

namespace Controls
{
	public class TRankingDetailTab : TTab, IOnMessageReceived
	{
		/// <summary>
		/// Rows requested per page; also used for the page maths in OnMessageReceived.
		/// </summary>
		private static int PAGE_SIZE = 10;
		private static int NB_COLUMN = 1;

		private TMsgStructStatistics m_MsgStructStatistics;
		private TRadioButtonGroup<TBox<int>> m_RadioButtonGroup;

		/// <summary>
		/// Every label created by AddLine, header included, so Update can remove them all.
		/// </summary>
		private TList<TControl> m_ControlListGrid;
		private TButton m_ButtonTop, m_ButtonPrevious, m_ButtonNext, m_ButtonHome;
		private TLabel m_Label;
		private int m_PageIndex;
		private int m_Period;
		/// <summary>
		/// When false, the next request asks for the page around the user; Update sets it true
		/// after sending, so later paging is plain.
		/// </summary>
		private bool m_CloseToUserDone;
		private bool m_IsLoading;
		private DateTime m_LoadingStartDate;

		public TRankingDetailTab (Rect rect, TMsgStructStatistics msgStructStatistics) : base (rect)
		{
			m_MsgStructStatistics = msgStructStatistics;

			m_ControlListGrid = new TList<TControl> ();

			AddControl (new TLabel (THelperRect.SubRect (MyRect, 00.00f, 00.00f, 0.50f, 0.10f), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, m_MsgStructStatistics.Name)));

			AddControl (new TBox (THelperRect.SubRect (MyRect, 00.00f, 00.10f, 1.00f, 0.73f)));

			// Each radio button boxes its period number, which OnPeriodSelected copies into
			// m_Period.
			m_RadioButtonGroup = new TRadioButtonGroup<TBox<int>> (THelperRect.SubRect (MyRect, 00.50f, 00.00f, 0.50f, 0.10f), OnPeriodSelected);
			m_RadioButtonGroup.AddButton (new TBox<int> (0), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Today"), THelperRect.GridRect (m_RadioButtonGroup.MyRect, 3, 1, 0.01f, 0, 0));
			m_RadioButtonGroup.AddButton (new TBox<int> (1), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "This Week"), THelperRect.GridRect (m_RadioButtonGroup.MyRect, 3, 1, 0.01f, 1, 0));
			m_RadioButtonGroup.AddButton (new TBox<int> (2), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "All-Time"), THelperRect.GridRect (m_RadioButtonGroup.MyRect, 3, 1, 0.01f, 2, 0));

			m_ButtonTop = new TButton (THelperRect.SubRect (MyRect, 00.00f, 00.85f, 0.20f, 0.10f), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Top"), OnTop);
			AddControl (m_ButtonTop);

			m_ButtonPrevious = new TButton (THelperRect.SubRect (MyRect, 00.20f, 00.85f, 0.20f, 0.10f), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Previous"), OnPrevious);
			AddControl (m_ButtonPrevious);

			m_ButtonNext = new TButton (THelperRect.SubRect (MyRect, 00.60f, 00.85f, 0.20f, 0.10f), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Next"), OnNext);
			AddControl (m_ButtonNext);

			m_ButtonHome = new TButton (THelperRect.SubRect (MyRect, 00.80f, 00.85f, 0.20f, 0.10f), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "My Rank"), OnHome);
			AddControl (m_ButtonHome);

			// Shares the bottom row with the buttons, which leave 0.40–0.60 free; it shows
			// rank/total or the loading text.
			m_Label = new TLabel (THelperRect.SubRect (MyRect, 00.00f, 00.85f, 1.00f, 0.10f), string.Empty);
			AddControl (m_Label);

			AddControl (new TLabel (THelperRect.SubRect (MyRect, 00.00f, 00.95f, 1.00f, 0.05f), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Statistics can take a few minutes to be updated"), "SmallTextCentered"));

			AddControl (m_RadioButtonGroup);

			m_RadioButtonGroup.SelectByIndice (0);
		}

		private void OnTop ()
		{
			// Unlike OnHome, this keeps m_CloseToUserDone, so it requests page 0 itself.
			m_PageIndex = 0;
			Update ();
		}

		private void OnPrevious ()
		{
			// Only reachable when the page is above 0, since Previous is disabled on page 0.
			m_PageIndex --;
			Update ();
		}

		private void OnNext ()
		{
			m_PageIndex ++;
			Update ();
		}

		private void OnHome ()
		{
			m_PageIndex = 0;
			// Clearing the flag makes the server choose the user's page; the page index sent is
			// replaced by the reply's.
			m_CloseToUserDone = false;
			Update ();
		}

		private void OnPeriodSelected (TBox<int> boxInt)
		{
			m_Period = boxInt.Object;
			m_PageIndex = 0;
			m_CloseToUserDone = false;
			Update ();
		}

		private void Update ()
		{
			// All inputs stay disabled until the reply arrives, preventing overlapping requests.
			m_ButtonNext.IsEnabled = false;
			m_ButtonTop.IsEnabled = false;
			m_ButtonPrevious.IsEnabled = false;
			m_ButtonHome.IsEnabled = false;
			m_RadioButtonGroup.IsEnabled = false;

			TMessageGetStatistics msgGetStatistics = new TMessageGetStatistics ();
			msgGetStatistics.CloseToUser = !m_CloseToUserDone;
			msgGetStatistics.IdCampaign = TStorageSingleton.GetSingleton ().IdCampaign;
			msgGetStatistics.IdStatistics = m_MsgStructStatistics.Id;
			msgGetStatistics.IdUser = TStorageSingleton.GetSingleton ().UserAuth.UserId;
			msgGetStatistics.PageIndex = m_PageIndex;
			msgGetStatistics.PageSize = PAGE_SIZE;
			msgGetStatistics.Period = m_Period;

			TStorageSingleton.GetSingleton ().SendDataAsync (this, msgGetStatistics);
			m_IsLoading = true;
			m_LoadingStartDate = DateTime.UtcNow;

			m_CloseToUserDone = true;

			// Removes the previous rows and header before the new page arrives.
			foreach (TControl control in m_ControlListGrid)
			{
				RemoveControl (control);
			}
			m_ControlListGrid.Clear ();
		}

		public void OnMessageReceived (TMessage message)
		{
			if (message is TMessageGetStatistics)
			{
				m_IsLoading = false;

				TMessageGetStatistics msgGetStatistics = message as TMessageGetStatistics;

				// With CloseToUser the server picks the page, so the reply's index is adopted.
				m_PageIndex = msgGetStatistics.PageIndex;

				// A rank of 0 or less means the user is not ranked: only the total is shown and My
				// Rank stays off.
				if (msgGetStatistics.Rank > 0)
				{
					m_Label.Text = Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "{0}/{1}", msgGetStatistics.Rank, msgGetStatistics.Total);
					// My Rank is enabled only when the user's page differs: rank 23 gives
					// (23-1)/10 = 2, so it is off while page 2 is shown.
					m_ButtonHome.IsEnabled = (((msgGetStatistics.Rank - 1) / PAGE_SIZE) != m_PageIndex);
				}
				else
				{
					m_Label.Text = Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "{0}", msgGetStatistics.Total);
					m_ButtonHome.IsEnabled = false;
				}

				m_ButtonTop.IsEnabled = (m_PageIndex > 0);
				m_ButtonPrevious.IsEnabled = (m_PageIndex > 0);
				// Next is enabled while the total exceeds the rows through this page: total 25 on
				// page 1 gives 25 > 20, enabled; on page 2, 25 > 30 fails.
				m_ButtonNext.IsEnabled = (msgGetStatistics.Total > PAGE_SIZE * (m_PageIndex + 1));

				m_RadioButtonGroup.IsEnabled = true;

				AddLine (THelperRect.SubRect (MyRect, 00.00f, 00.12f, 1.00f, 0.05f), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Rank"), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Name"), Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Score"), "BoldText");
				// Rectangles:
				Rect rectLines = THelperRect.SubRect (MyRect, 00.00f, 00.20f, 1.00f, 0.65f);

				for (int i = 0; i < msgGetStatistics.List.Count; i ++)
				{
					TMsgStructUserStatistics msgStructUserStatistics = msgGetStatistics.List [i];

					// With PAGE_SIZE 10 and one column, entry i goes to column i/10 = 0 and row
					// i%10.
					int nbByColumn = PAGE_SIZE / NB_COLUMN;

					Rect rectLine = THelperRect.GridRect (rectLines, NB_COLUMN, nbByColumn, 0.01f, i / nbByColumn, i % nbByColumn);

					// The user's own entry is drawn in the CursedText style.
					if (msgStructUserStatistics.UserId == TStorageSingleton.GetSingleton ().UserAuth.UserId)
					{
						AddLine (rectLine, msgStructUserStatistics.Rank.ToString (), msgStructUserStatistics.UserName, msgStructUserStatistics.Value.ToString (), "CursedText");
					}
					else
					{
						AddLine (rectLine, msgStructUserStatistics.Rank.ToString (), msgStructUserStatistics.UserName, msgStructUserStatistics.Value.ToString ());
					}
				}
			}
		}

		/// <summary>
		/// Adds three labels for rank, name and score at widths 0.15, 0.60 and 0.15, registering
		/// each in m_ControlListGrid; a null style uses the label's default.
		/// </summary>
		private void AddLine (Rect rect, string rank, string name, string score, string guiStyleName = default(string))
		{
			if (guiStyleName != null)
			{
				TLabel label = new TLabel (THelperRect.SubRect (rect, 00.00f, 00.00f, 0.15f, 1.00f), rank, guiStyleName);
				m_ControlListGrid.Add (label);
				AddControl (label);

				label = new TLabel (THelperRect.SubRect (rect, 00.15f, 00.00f, 0.60f, 1.00f), name, guiStyleName);
				m_ControlListGrid.Add (label);
				AddControl (label);

				label = new TLabel (THelperRect.SubRect (rect, 00.75f, 00.00f, 0.15f, 1.00f), score, guiStyleName);
				m_ControlListGrid.Add (label);
				AddControl (label);
			}
			else
			{
				TLabel label = new TLabel (THelperRect.SubRect (rect, 00.00f, 00.00f, 0.15f, 1.00f), rank);
				m_ControlListGrid.Add (label);
				AddControl (label);

				label = new TLabel (THelperRect.SubRect (rect, 00.15f, 00.00f, 0.60f, 1.00f), name);
				m_ControlListGrid.Add (label);
				AddControl (label);

				label = new TLabel (THelperRect.SubRect (rect, 00.75f,00.00f, 0.15f, 1.00f), score);
				m_ControlListGrid.Add (label);
				AddControl (label);
			}
		}

		protected override void OnGUI ()
		{
			base.OnGUI ();

			if (m_IsLoading) 
			{
				// Millisecond cycles 0–999 each second, so "Loading" shows for 700 ms and blanks
				// for 300 ms; the reply overwrites the label and stops this.
				int millisecond = DateTime.UtcNow.Millisecond;
				if (millisecond < 700)
				{
					m_Label.Text = Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Loading");
				}
				else 
				{
					m_Label.Text = string.Empty;
				}
			}
		}
	}
}
