/*
 * A modal dialog lists casino payout rules. For each rule it shows two copies of the rule's icon
 * with the pair multiplier in the left 40%, and three copies with the triplet multiplier in the
 * right 60%. Rules are placed in a two-part grid, and a Close button sits below.
 */
using UnityEngine;
using Common.Generic;
using Player.Avatar;
using Common.Avatar;
using Common.Unit;
using Common.Protocol;
using Common.World;
using Common.Interface;
using InGameGUI;
using Message.User;

namespace Controls
{
    public class TCasinoRulesDialog : TDialogModal
    {
		TList<TMsgStructCasinoLine> m_Rules;

		public TCasinoRulesDialog(Player.TScene scene, TList<TMsgStructCasinoLine> rules)
            :
            base(scene)
        {
			m_Rules = rules;
			Rect rect = THelperRect.CreateRect(0.1f, 0.1f, 0.8f, 0.35f);

			// rangeMax is half the rule count rounded up, so 5 rules give 3. i / rangeMax and i %
			// rangeMax then place rules 0 to 2 in the first part of the grid and rules 3 and 4 in
			// the second. With no rules the loop does not run.
			int rangeMax = (m_Rules.Count + 1) / 2;
			Rect rect1 = THelperRect.SubRect(rect, 0, 0, 0.4f, 1f);
			Rect rect2 = THelperRect.SubRect(rect, 0.4f, 0, 0.6f, 1f);
			for (int i = 0; i < m_Rules.Count; i++)
			{
				TMsgStructCasinoLine msgStructCasinoLine = m_Rules[i];
				DrawPair(msgStructCasinoLine, THelperRect.GridRect(rect1, 2, rangeMax, 0.02f, i / rangeMax, i % rangeMax));
				DrawTriplet(msgStructCasinoLine, THelperRect.GridRect(rect2, 2, rangeMax, 0.02f, i / rangeMax, i % rangeMax));
			}

			AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.4f, 0.5f, 0.2f, 0.1f)), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Close"), Close));
			Modal.CenterAllControl();

        }

		/// <summary>
		/// Each icon takes a square from the left of what remains, and the label gets the rest,
		/// reading "x" followed by the multiplier.
		/// </summary>
		void DrawPair(TMsgStructCasinoLine msgStructCasinoLine, Rect rect)
		{
			Rect rectRemaining;
			AddControl(new TImageViewer(THelperRect.SubRectSquaredLeft(rect, out rectRemaining), msgStructCasinoLine.Icon));
			AddControl(new TImageViewer(THelperRect.SubRectSquaredLeft(rectRemaining, out rectRemaining), msgStructCasinoLine.Icon));
			AddControl(new TLabel(rectRemaining,"x"+msgStructCasinoLine.PairWin));
		}

		void DrawTriplet(TMsgStructCasinoLine msgStructCasinoLine, Rect rect)
		{
			Rect rectRemaining;
			AddControl(new TImageViewer(THelperRect.SubRectSquaredLeft(rect, out rectRemaining), msgStructCasinoLine.Icon));
			AddControl(new TImageViewer(THelperRect.SubRectSquaredLeft(rectRemaining, out rectRemaining), msgStructCasinoLine.Icon));
			AddControl(new TImageViewer(THelperRect.SubRectSquaredLeft(rectRemaining, out rectRemaining), msgStructCasinoLine.Icon));
			AddControl(new TLabel(rectRemaining, "x" + msgStructCasinoLine.TripletWin));
		}

	}
}
