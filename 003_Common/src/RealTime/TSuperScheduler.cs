/*
 * Runs tasks kept in intrusive singly linked lists chained through TSuperTask.Next: a ready list,
 * an unordered list of tasks waiting for their NextRunTime, and a lock-guarded wake-up list that
 * other threads can fill. Tick reverses the ready list into insertion order, adds the wake-up
 * tasks and the due waiting tasks to its front, drops killed tasks, runs the rest and returns the
 * earliest NextRunTime still pending. KillAllTask empties all three lists and kills the tasks in
 * them.
 */
using System;
using Common.World;
using Common.CommandBase;
using Common.Generic;
using Common.Unit;

namespace Common.RealTime
{
    public class TSuperScheduler : TSuper
	{
        /// <summary>
        /// Head of tasks to run at the next Tick; tasks are pushed at the head and the list is
        /// reversed at the start of Tick.
        /// </summary>
        private TSuperTask m_FirstTaskNow;
        /// <summary>
        /// Head of tasks waiting for their NextRunTime, in no particular order.
        /// </summary>
        private TSuperTask m_FirstTaskLater;
        private TKillableList<TSuperTask> m_WakeUpList; // every time an action have to be run, it is added here

        public TSuperScheduler()
            : base()
        {
            m_FirstTaskNow = null;
            m_FirstTaskLater = null;
            m_WakeUpList = new TKillableList<TSuperTask>();
        }

        /// <summary>
        /// Constant-time push at the head; because Tick reverses this list, the tasks run in the
        /// order they were added, but after any wake-up and due waiting tasks.
        /// </summary>
        public void AddTaskNow(TSuperTask task)
        {
            task.Next = m_FirstTaskNow;
            m_FirstTaskNow = task;
            task.IsInRunQueue = true;
        }

        public void AddTaskLater(TSuperTask task)
        {
            task.Next = m_FirstTaskLater;
            m_FirstTaskLater = task;
            task.IsInRunQueue = true;
        }

        // this function checks if the task alreay belongs to a list
        public void AddTaskToWakeUp(TSuperTask task)
        {
            if(task.Next == null && (object)task != (object)m_FirstTaskLater && (object)task != (object)m_FirstTaskNow)
            {
                lock (m_WakeUpList)
                {
                    m_WakeUpList.Add(task);
                }
            }
            task.IsInRunQueue = true;
        }

        /// <summary>
        /// Lists are unlinked from the head one task at a time; tasks already killed are skipped
        /// rather than killed again.
        /// </summary>
        internal void KillAllTask()
        {
            m_WakeUpList.KillAllElements();

            while (m_FirstTaskNow != null)
            {
                TSuperTask task = m_FirstTaskNow;

                m_FirstTaskNow = task.Next;

                if (task.Killed == false)
                {
                    task.Kill();
                }
            }

            while (m_FirstTaskLater != null)
            {
                TSuperTask task = m_FirstTaskLater;

                m_FirstTaskLater = task.Next;

                if (task.Killed == false)
                {
                    task.Kill();
                }
            }
        }


        /// <summary>
        /// Returns one million seconds after currentGameTimeInSeconds when no waiting task remains
        /// pending.
        /// </summary>
        public double Tick(double currentGameTimeInSeconds)
        {
            double nextFuture = currentGameTimeInSeconds + 1000000.0;

            {
                // Reverses the ready list in place; with A added before B, the pushes leave B,A
                // and the reversal gives A,B.
                TSuperTask reverse = null;

                while (m_FirstTaskNow != null)
                {
                    TSuperTask ready = m_FirstTaskNow;
                    m_FirstTaskNow = m_FirstTaskNow.Next;
                    ready.Next = reverse;
                    reverse = ready;
                }
                m_FirstTaskNow = reverse;
            }

            // Killed tasks at the head are dropped here, because the walk below only looks at the
            // successors of a node.
            while (m_FirstTaskLater != null && m_FirstTaskLater.Killed)
            {
                m_FirstTaskLater = m_FirstTaskLater.Next;
            }

            // fill m_FirstTaskNow with all elements from m_WakeUpList
            {
                lock (m_WakeUpList)
                {
                    if (m_WakeUpList.Count > 0)
                    {
                        // Wake-up tasks go in front of the tasks already in the ready list.
                        foreach (TSuperTask task in m_WakeUpList)
                        {
                            task.Next = m_FirstTaskNow;
                            m_FirstTaskNow = task;
                        }
                        m_WakeUpList.Clear();
                    }
                }
            }
            
            // previous stays on the same node after a due successor is moved out, so the
            // successor's new next task is checked on the next pass.
            TSuperTask previous = m_FirstTaskLater;
            
            while (previous != null)
            {
                // Skip through any killed tasks
                while (previous.Next != null && previous.Next.Killed)
                {
                    previous.Next = previous.Next.Next;
                }

                if (previous.Next == null)
                {
                    previous = previous.Next;
                }
                else if (previous.Next.NextRunTime <= currentGameTimeInSeconds)
                {
                    // Move this task into the ready list. Setup so that this
                    // task will get fixed up on the next iteration
                    TSuperTask done = previous.Next;
                    previous.Next = done.Next;                    
                    done.Next = m_FirstTaskNow;
                    m_FirstTaskNow = done;
                }
                else
                {
                    previous = previous.Next;

                    // Only tasks still waiting lower nextFuture; due tasks are moved out instead.
                    if (nextFuture > previous.NextRunTime)
                    {
                        nextFuture = previous.NextRunTime;
                    }
                }
            }

            // Inspect the head of m_FirstTaskLater to see if such time should now be moved
            // into the ready list
            if (m_FirstTaskLater != null)
            {
                if (m_FirstTaskLater.NextRunTime <= currentGameTimeInSeconds)
                {
                    TSuperTask ready = m_FirstTaskLater;
                    m_FirstTaskLater = m_FirstTaskLater.Next;
                    ready.Next = m_FirstTaskNow;
                    m_FirstTaskNow = ready;
                }
                else
                {
                    if (nextFuture > m_FirstTaskLater.NextRunTime)
                    {
                        nextFuture = m_FirstTaskLater.NextRunTime;
                    }
                }
            }

            // Execute any tasks that are ready to run
            while (m_FirstTaskNow != null)
            {
                TSuperTask readyToRun = m_FirstTaskNow;

                m_FirstTaskNow = m_FirstTaskNow.Next;

                // Killed tasks are dropped; a live one leaves every list before it runs.
                if (readyToRun.Killed == false)
                {
                    readyToRun.Next = null;
                    readyToRun.IsInRunQueue = false;
                    readyToRun.Run(currentGameTimeInSeconds);
                }
            }

            return nextFuture;
        }
    }

    /// <summary>
    /// A named TSuperScheduler that also knows the TScheduler it belongs to.
    /// </summary>
    public class TSchedulerPhase : TSuperScheduler
    {
        private readonly string m_Name;

        public string Name { get { return m_Name; } }

        public readonly TScheduler Scheduler;

        public TSchedulerPhase(TScheduler scheduler, String name)
            : base()
        {
            Scheduler = scheduler;
            m_Name = name;
        }
    }
}
