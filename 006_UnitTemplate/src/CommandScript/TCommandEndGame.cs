/*
 * Defines a script command that ends the game by recording an end-of-game result on the world.
 * IsValid checks that both faction ids resolve, and SetLogScript optionally attaches a log.
 * ExecuteAtomic sorts the world's peoples into victorious, defeated and neutral lists and stores
 * them with the current game time.
 */
using Common.Base;
using Common.CommandBase;
using Common.Generic;
using Common.Interface;
using Common.ODX;
using Common.RealTime;
using Common.Unit;
using Common.Geom;
using Common.World;
using Common.CommandScript;

namespace UnitTemplate.CommandScript
{
    [ODXDoc( Name = "End Game",
        Tip = "Ends the current game, specifying winner faction.")]
    public class TCommandEndGame : TCommandAtomic, IScriptCommand
    {
        [ODXConstraintIsPeopleNotNull(Tip = "Faction which wins the game.")]
        [ODX]
        public int WinnerFaction;

        [ODXConstraintIsPeopleNotNull(Tip = "Faction which looses the game.")]
        [ODX]
        public int LooserFaction;

        ILog m_LogScriptOrNull = null;

        public TCommandEndGame()
        { }

        /// <summary>
        /// Both faction ids must resolve to a people; the first unknown id is reported.
        /// </summary>
        public bool IsValid(TWorld world, out string error)
        {
            if (world.GetPeopleFromId(WinnerFaction) == null)
            {
                error = "Unknown Faction Id=" + WinnerFaction;
                return false;
            }
            if (world.GetPeopleFromId(LooserFaction) == null)
            {
                error = "Unknown Faction Id=" + LooserFaction;
                return false;
            }
            error = null;
            return true;

        }
        public void SetLogScript(ILog logScriptOrNull)
        {
            m_LogScriptOrNull = logScriptOrNull;
        }

        /// <summary>
        /// Only one winner and one looser are set. Every other people is neutral, and the
        /// surrendered list stays empty. If WinnerFaction equals LooserFaction, that people is both
        /// victorious and defeated and is left out of the neutral list.
        /// </summary>
        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            base.ExecuteAtomic(contextGetter);

            TPeople winner = contextGetter.World.GetPeopleFromId(WinnerFaction);
            TPeople looser = contextGetter.World.GetPeopleFromId(LooserFaction);

            TList<TPeople> victoriousFactionList = new TList<TPeople>();
            TList<TPeople> defeatedFactionList = new TList<TPeople>();
            TList<TPeople> neutralFactionList = new TList<TPeople>();
            TList<TPeople> surrenderedFactionList = new TList<TPeople>();

            victoriousFactionList.Add(winner);
            defeatedFactionList.Add(looser);
            foreach(var aPeople in contextGetter.World.PeopleList)
            {
                if (aPeople != looser && aPeople != winner)
                    neutralFactionList.Add(aPeople);
            }

            // The result is stored on World.EndOfGameInfo together with the game time at which it
            // was decided.
            contextGetter.World.EndOfGameInfo = new TEndOfGameInfo(neutralFactionList, victoriousFactionList, defeatedFactionList, surrenderedFactionList,
                    contextGetter.World.Scheduler.GameTimeInSeconds);
            
            if (m_LogScriptOrNull != null)
            {
                // Logs the faction ids, not people objects; the lambda defers building the message
                // until the log asks for it.
                m_LogScriptOrNull.Log(0, () => "Faction " + WinnerFaction + " wins, Faction " + LooserFaction + " looses.");
            }
        }
    }
}
