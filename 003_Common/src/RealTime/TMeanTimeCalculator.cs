/*
 * Timing helpers. TTickTime stores a moment either as absolute milliseconds or as a second index
 * plus ticks within that second, and converts the latter through an ITickGenerator.
 * TClientTickGenerator runs a thread that counts ticks and records how many fell in each elapsed
 * second, so the TTickTime values it creates can be converted to milliseconds. TMeanTimeCalculator
 * keeps samples in a TLimitedFIFOSet sized at construction and reports their mean, logging it
 * after changes when a logger is given.
 */
using System;
using Common.Generic;
using Common.Interface;

namespace Common.RealTime
{
    public struct TTickTime
    {
        private double m_AbsoluteTimeInMilliseconds;
        /// <summary>
        /// -1 marks the absolute-millisecond form; 0 or more marks the second/tick form.
        /// </summary>
        private long m_SecondEllapsed;
        private long m_TickInCurrentSecond;
        public string WorldName;
        public string AdditionalInfoOrNull;

        /// <summary>
        /// Absolute form: seconds and ticks are -1, so comparisons use the millisecond value.
        /// </summary>
        public TTickTime(double absoluteTimeInMilliseconds)
        {
            m_AbsoluteTimeInMilliseconds = absoluteTimeInMilliseconds;
            m_SecondEllapsed = -1;
            m_TickInCurrentSecond = -1;
            WorldName = null;
            AdditionalInfoOrNull = null;
        }

        /// <summary>
        /// Tick form: milliseconds start at 0.0 and are filled in lazily by
        /// GetAbsoluteTimeInMilliseconds.
        /// </summary>
        public TTickTime(long secondEllapsed, long tickInCurrentSecond)
        {
            m_SecondEllapsed = secondEllapsed;
            m_TickInCurrentSecond = tickInCurrentSecond;
            m_AbsoluteTimeInMilliseconds = 0.0;
            WorldName = null;
            AdditionalInfoOrNull = null;
        }

        /// <summary>
        /// Only this instance's form decides which fields are compared, so both values should come
        /// from the same constructor; (5, 10) against (5, 10) is true, against (6, 0) false.
        /// </summary>
        public bool IsGreaterOrEqualThan(TTickTime tickTime)
        {
            if (m_SecondEllapsed >= 0)
            {
                if (m_SecondEllapsed != tickTime.m_SecondEllapsed)
                {
                    return m_SecondEllapsed > tickTime.m_SecondEllapsed;
                }
                else
                {
                    return m_TickInCurrentSecond >= tickTime.m_TickInCurrentSecond;
                }
            }
            else
            {
                return m_AbsoluteTimeInMilliseconds >= tickTime.m_AbsoluteTimeInMilliseconds;
            }
        }

        /// <summary>
        /// Converts second index plus fraction of that second: second 5, tick 250 and 1000 ticks
        /// recorded for index 5 give 1000 × (5 + 0.25) = 5250 ms. The result is cached in this
        /// struct so later calls skip the generator; if the second is not yet recorded, 0.0 is
        /// returned and the next call tries again.
        /// </summary>
        public double GetAbsoluteTimeInMilliseconds(ITickGenerator tickGenerator)
        {
            if (m_AbsoluteTimeInMilliseconds == 0.0 && m_SecondEllapsed >= 0)
            {
                long nbTickInLastSecond;
                bool found = tickGenerator.NbTickInSecond((int)m_SecondEllapsed, out nbTickInLastSecond);
                if (found)
                {
                    // A recorded count of 0 is treated as 1 to avoid dividing by zero.
                    if (nbTickInLastSecond == 0)
                    {
                        nbTickInLastSecond = 1;
                    }
                    m_AbsoluteTimeInMilliseconds = 1000.0 * ((double)m_SecondEllapsed + (double)m_TickInCurrentSecond / (double)nbTickInLastSecond);
                }
            }
            return m_AbsoluteTimeInMilliseconds;
        }
    }


    /// <summary>
    /// Start must be called before Stop, which waits for the counting thread to end.
    /// </summary>
    public class TClientTickGenerator : TSuper, ITickGenerator
    {
        private long m_NbTickTotal;
        private int m_NbSecondTotal;
        private long m_LastShotTick;
        private int m_LastShotSecond;
        private long m_NbTickInLastSecond;
        private bool m_StopAsked;
        private System.Threading.Thread m_Thread;
        private TList<long> m_SecondToTick;
        private Object m_CriticalSection;

        public TClientTickGenerator()
        {
            // Starts as if one second of 1000 ticks has already passed: index 0 of m_SecondToTick
            // holds 1000 and m_NbSecondTotal is 1, so the first real second is recorded at index
            // 1.
            m_NbTickTotal = 1000;
            m_NbSecondTotal = 1;
            m_LastShotSecond = DateTime.UtcNow.Second;
            m_LastShotTick = 1;
            m_NbTickInLastSecond = 1000;

            m_SecondToTick = new TList<long>(10000);
            m_SecondToTick.Add(1000);

            m_CriticalSection = new Object();
        }

        #region Start / Stop
        public void Start()
        {
            m_StopAsked = false;
            m_Thread = new System.Threading.Thread(new System.Threading.ThreadStart(TickInc_ThreadProc));
            m_Thread.Start();
            TSuper.IncHeapCounter(m_Thread);
        }

        public void Stop()
        {
            m_StopAsked = true;
            m_Thread.Join();
            TSuper.DecHeapCounter(typeof(System.Threading.Thread));
            m_Thread = null;
        }
        #endregion

        #region thread / interface fonction
        /// <summary>
        /// Each loop sleeps at least a millisecond and adds one tick, so a tick has no fixed
        /// duration; the per-second counts let callers convert ticks to time.
        /// </summary>
        private void TickInc_ThreadProc()
        {
            while (!m_StopAsked)
            {
                System.Threading.Thread.Sleep(1);
                m_NbTickTotal++;

                // DateTime.Second is the second within the minute; only a change matters, so 59 to
                // 0 still starts a new second.
                if (m_LastShotSecond != DateTime.UtcNow.Second)
                {
                    // Updated under the lock so GetCurrentTime never pairs a new second count with
                    // an old base tick.
                    lock (m_CriticalSection)
                    {
                        m_NbTickInLastSecond = m_NbTickTotal - m_LastShotTick;
                        m_SecondToTick.Add(m_NbTickInLastSecond);

                        m_NbSecondTotal++;
                        m_LastShotSecond = DateTime.UtcNow.Second;
                        m_LastShotTick = m_NbTickTotal;
                    }
                    TPerf.NextSecond();
                }
            }
        }

        public long GetCurrentTick()
        {
            return m_NbTickTotal;
        }

        /// <summary>
        /// Uses the latest per-second count: 500 ticks with 1000 ticks in the last second give 500
        /// ms.
        /// </summary>
        public double GetMillisecondsFromTick(long tick)
        {
            double ms = 1000.0 * tick / m_NbTickInLastSecond;
            return ms;
        }

        public long NbTickInLastSecond()
        {
            return m_NbTickInLastSecond;
        }
        #endregion

        /// <summary>
        /// Returns the current second index with the ticks counted since that second began.
        /// </summary>
        public TTickTime GetCurrentTime()
        {
            lock (m_CriticalSection)
            {
                TTickTime res = new TTickTime(m_NbSecondTotal, m_NbTickTotal - m_LastShotTick);
                return res;
            }
        }

        /// <summary>
        /// second indexes m_SecondToTick; with 3 entries, indexes 0 to 2 succeed and later seconds
        /// return false with 0.
        /// </summary>
        public bool NbTickInSecond(int second, out long nbTickInLastSecond)
        {
            if (m_SecondToTick.Count > second)
            {
                nbTickInLastSecond = m_SecondToTick[second];
                return true;
            }
            nbTickInLastSecond = 0;
            return false;
        }
    }

    public class TMeanTimeCalculator : TLimitedFIFOSet<double>
    {
        private ILog m_LoggerOrNull;        
        private TList<double> m_List;
        public TMeanTimeCalculator(int size, ILog loggerOrNull)
            : base(size)
        {
            m_LoggerOrNull = loggerOrNull;
            m_List = new TList<double>();
        }

        public override double Add(double t)
        {
            double toRet;
            toRet = base.Add(t);
            if( m_LoggerOrNull != null)
            {
                // The message is passed as a lambda, so Mean runs only if the logger invokes it.
                m_LoggerOrNull.Log(-1, () => "Ping: new value is " + Mean());
            }
            return toRet;
        }

        public override void Clear()
        {
            base.Clear();
            if (m_LoggerOrNull != null)
            {
                m_LoggerOrNull.Log(-1, () => "Ping: clear, new value is " + Mean() );
            }
        }

        /// <summary>
        /// Copies the stored values into the reused m_List, sums them, divides by Count and clears
        /// m_List for the next call; 10, 20 and 30 give 20, and an empty set gives 0.
        /// </summary>
        public double Mean()
        {            
            if (Count == 0)
            {
                return 0;
            }
            FillWithAll(m_List);
            double sum = 0;
            for (int i = 0; i < m_List.Count; i++)
            {
                sum += m_List[i];
            }
            m_List.Clear();
            return sum / Count;
        }

        public bool IsEmpty()
        {
            return Count == 0;
        }
    }

}
