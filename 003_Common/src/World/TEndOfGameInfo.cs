/*
 * Captures how a game ended: which peoples drew, won, lost or abandoned, and the total game time.
 * It also turns a people's outcome into a text label.
 */
using System;
using Common.Base;
using Common.Generic;
using Common.Unit;

namespace Common.World
{
    public class TEndOfGameInfo : TSuper
    {
        public readonly TList<TPeople> DrawPeopleList;
        public readonly TList<TPeople> WinnerPeopleList;
        public readonly TList<TPeople> LooserPeopleList;
        public readonly TList<TPeople> AbandonPeopleList;
        public readonly double TotalGameTimeInSeconds;

        /// <summary>
        /// Stores the given list references as they are, so later changes to those lists show
        /// through this object.
        /// </summary>
        public TEndOfGameInfo(TList<TPeople> drawPeopleList, TList<TPeople> winnerPeopleList, TList<TPeople> looserPeopleList, TList<TPeople> abandonPeopleList, double totalGameTimeInSeconds)
        {
            DrawPeopleList = drawPeopleList;
            WinnerPeopleList = winnerPeopleList;
            LooserPeopleList = looserPeopleList;
            AbandonPeopleList = abandonPeopleList;
            TotalGameTimeInSeconds = totalGameTimeInSeconds;
        }

        /// <summary>
        /// Starts with four empty lists for the caller to fill.
        /// </summary>
        public TEndOfGameInfo(double totalGameTimeInSeconds)
        {
            DrawPeopleList = new TList<TPeople>();
            WinnerPeopleList = new TList<TPeople>();
            LooserPeopleList = new TList<TPeople>();
            AbandonPeopleList = new TList<TPeople>();
            TotalGameTimeInSeconds = totalGameTimeInSeconds;
        }

        /// <summary>
        /// Checks the lists in the order win, draw, defeat, abandon, so a people found in several
        /// lists gets the first match; a people found in none is reported as Abandon.
        /// </summary>
        public string GetVictoryAsText(TPeople playerPeople)
        {
            if (WinnerPeopleList.Contains(playerPeople))
            {
                return "Victory";
            }
            if (DrawPeopleList.Contains(playerPeople))
            {
                return "Draw";
            }
            if (LooserPeopleList.Contains(playerPeople))
            {
                return "Defeat";
            }
            if (AbandonPeopleList.Contains(playerPeople))
            {
                return "Abandon";
            }
            return "Abandon";
        }
    }
}
