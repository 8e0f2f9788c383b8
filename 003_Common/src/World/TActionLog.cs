/*
 * Records the commands issued during each frame into numbered action log items so a game can be
 * replayed. AddCommand appends to the current item and keeps at most one non-pause trajectory
 * command and one scanner update per unit by replacing the earlier one. EndOfFrame stamps a
 * non-empty item with the game time, hands it to the closed-item listener and starts a fresh item
 * with the next id. The per-unit dictionaries are cleared with each new item, so this replacement
 * only spans one item.
 */
using System.Collections.Generic;
using Common.Base;
using Common.Unit;
using Common.CommandProtocol;
using Common.CommandBase;
using Common.Generic;
using Common.Geom;

namespace Common.World
{
    /// <summary>
    /// A log containing all commands given to unit to make a rewind of game
    /// </summary>
    public class TActionLog : TSuper
    {
        #region members
        TWorld m_World;
        /// <summary>
        /// Id for the next item; the first item takes 1, so ids run 1, 2, 3, and TSaveWorld derives
        /// the last closed id as the current id minus one.
        /// </summary>
        int m_NextActionLogId;
        TActionLogItem m_CurrentActionLogItem;
        IOnActionLogItemClosed m_OnActionLogItemClosed;
        // items with a local scope to close.
        TDictionary<int, TCommandSetTrajectory> m_DicoCommandSetTrajectory ;
        /// <summary>
        /// Both dictionaries map a unit id to the command of that kind already in the current item,
        /// so that a newer one can replace it.
        /// </summary>
        TDictionary<int, TCommandUpdateScanner> m_DicoCommandUpdateScanner ;
        #endregion

        #region properties
        internal TActionLogItem CurrentActionLogItem
        {
            get { return m_CurrentActionLogItem; }
        }
        public IOnActionLogItemClosed OnActionLogItemClosed
        {
            get { return m_OnActionLogItemClosed; }
            set { m_OnActionLogItemClosed = value; }
        }
        #endregion

        #region Constructor
        public TActionLog(TWorld world)
        {
            m_World = world;

            m_NextActionLogId = 2;
            m_CurrentActionLogItem = new TActionLogItem();
            m_CurrentActionLogItem.Id = 1;
            m_CurrentActionLogItem.CommandList = new TCommandWithLocalVariable();
            m_CurrentActionLogItem.CommandList.List = new TList<TCommandAtomic>();

            m_DicoCommandSetTrajectory = new TDictionary<int, TCommandSetTrajectory>();
            m_DicoCommandUpdateScanner = new TDictionary<int, TCommandUpdateScanner>();
        }
        #endregion

        #region Methods
        public void AddCommand(TCommandAtomic command)
        {
            // Pause trajectory commands skip the replacement and are always appended. Example: two
            // non-pause trajectories for unit 7 in one frame leave only the second in the list,
            // placed at the end.
            if (command is TCommandSetTrajectory && ! (command as TCommandSetTrajectory).SetPause) 
            {
                TCommandSetTrajectory old ;
                TCommandSetTrajectory newCommand = command as TCommandSetTrajectory;
                if (m_DicoCommandSetTrajectory.TryGetValue(newCommand.UnitId, out old))
                {
                    m_CurrentActionLogItem.CommandList.List.Remove(old);
                }
                m_DicoCommandSetTrajectory[newCommand.UnitId] = newCommand;
            }
            else if (command is TCommandUpdateScanner)
            {
                TCommandUpdateScanner old;
                TCommandUpdateScanner newCommand = command as TCommandUpdateScanner;
                if (m_DicoCommandUpdateScanner.TryGetValue(newCommand.UnitId, out old))
                {
                    m_CurrentActionLogItem.CommandList.List.Remove(old);
                }
                m_DicoCommandUpdateScanner[newCommand.UnitId] = newCommand;
            }

            m_CurrentActionLogItem.CommandList.List.Add(command);
        }


        public void EndOfFrame(double currentGameTimeInSeconds)
        {
            // We store this command list
            if (m_CurrentActionLogItem.CommandList.List.Count > 0)
            {
                // Empty frames produce no item: the current item, its id and the dictionaries stay
                // as they are until a command arrives.
                m_CurrentActionLogItem.GameTimeInSeconds = currentGameTimeInSeconds;
                if (m_OnActionLogItemClosed != null)
                {
                    // The listener receives the item just before the log replaces it and keeps no
                    // reference to it; without a listener the closed item is simply dropped.
                    m_OnActionLogItemClosed.OnActionLogItemClosed(m_CurrentActionLogItem, m_World);
                }

                // We create a new current command list
                m_CurrentActionLogItem = new TActionLogItem();
                m_CurrentActionLogItem.Id = m_NextActionLogId;
                m_NextActionLogId ++;
                // Clearing here stops stale entries from pointing at commands in a list that is no
                // longer current, where Remove would find nothing.
                m_DicoCommandSetTrajectory.Clear();
                m_DicoCommandUpdateScanner.Clear();

                m_CurrentActionLogItem.CommandList = new TCommandWithLocalVariable();
                m_CurrentActionLogItem.CommandList.List = new TList<TCommandAtomic>();
            }
        }

        public void ForceFullLoad()
        {
            // Flags only the item still being filled; the flag travels with that item when
            // EndOfFrame closes it, which happens only once it holds commands.
            m_CurrentActionLogItem.ForceFullLoad = true;
        }
        #endregion
    }

    /// <summary>
    /// Set of command to execute for action log
    /// </summary>
    public class TActionLogItem : TSuper
    {
        #region members
        /// <summary>
        /// Id and game time are set by TActionLog; these three fields carry the serialization
        /// attribute, while ForceFullLoad is a plain property without it.
        /// </summary>
        [ODX.ODX]
        public int Id;
        [ODX.ODX]
        public double GameTimeInSeconds;
        /// <summary>
        /// List of command to execute
        /// </summary>
        [ODX.ODX]
        public TCommandWithLocalVariable CommandList;
        #endregion

        #region Properties
        public bool ForceFullLoad { get; set; }
        #endregion
    }
}
