using Common.World;

namespace Common.CommandBase
{
    /// <summary>
    ///	GFX runtime command manager.
    ///	Launches and manages runtime commands.
    /// </summary>
    public class TCommandManager : TSuper, IOnKillableElementKilled
    {
        /// <summary>
        /// Created lazily on the first launch that survives, and set back to null when the list
        /// empties.
        /// </summary>
        private TKillableListWithEvent<TRuntimeCmd> m_RuntimeCmdList;

        public TCommandManager()
        {
        }

        /// <summary>
        /// Drops the list once its last runtime command has been killed, so IsEmpty and the next
        /// launch start fresh.
        /// </summary>
        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            if (m_RuntimeCmdList.Count == 0)
                m_RuntimeCmdList = null;
        }


        /// <summary>
        /// S'il n'y a rien à gerer en interne.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return m_RuntimeCmdList == null || m_RuntimeCmdList.Count == 0;
            }
        }

        public void KillCommands()
        {
            if (m_RuntimeCmdList != null)
                m_RuntimeCmdList.KillAllElements();
        }

        /// <summary>
        /// Method to launch command.
        /// If atomic : executed and null returned.
        /// Otherwise rc returned.
        /// </summary>
        public TRuntimeCmd LaunchCommand(TCommand command, IContextGetter contextGetter)
        {
            // Phase atomique, pas besoin de runtime command
            if (command.IsAtomic)
            {
                command.ExecuteAtomic(contextGetter);
                return null;
            }

            // On créé le runtime command pour pouvoir lancer la commande en tâche de fond
            TRuntimeCmd rc = command.CreateRuntimeCmd();

            // Launch immédiatement
            rc.Run(contextGetter);
            if (!rc.Killed)
            {
                if (m_RuntimeCmdList == null)
                    m_RuntimeCmdList = new TKillableListWithEvent<TRuntimeCmd>(this);
                m_RuntimeCmdList.Add(rc);
                return rc;
            }

            return null;
        }
    }
}
