/*
 * Keeps named timing counters in static dictionaries, each locked on the dictionary object itself,
 * while each TPerf counts elapsed ticks from the shared tick generator and a call count behind its
 * own lock. Init_IFN must run first, because every conversion from ticks to milliseconds goes
 * through m_TickGenerator. NextSecond folds the pending ticks of the absolute counters into
 * milliseconds, then snapshots and resets the per-second counters into m_DicoResultLastSecond,
 * which GetResult copies out. GetResultAbsolute reads the absolute counters and can reset them,
 * keeping the values from just before the reset. GetResultAbsoluteAsString formats that read,
 * sorted by time.
 */
using System;
using System.Text;
using System.Globalization;
using Common.Generic;
using Common.Base;

namespace Common.RealTime
{
    #region TPerf

    public class TPerf : TSuper
	{
        #region USE_PER_FRAME_PERF
        public static bool USE_PER_FRAME_PERF = false;
        #endregion

        #region private variables

        /// <summary>
        /// Counters read and reset by every NextSecond call; their values for the last second end
        /// up in m_DicoResultLastSecond.
        /// </summary>
        private static readonly TDicoMultiThread<TString, TPerf> m_Dico = new TDicoMultiThread<TString, TPerf>(10);
        /// <summary>
        /// Snapshot rebuilt by NextSecond and copied out by GetResult; callers never get this
        /// instance itself.
        /// </summary>
        private static readonly TDicoMultiThread<TString, TPerfRecord> m_DicoResultLastSecond = new TDicoMultiThread<TString, TPerfRecord>(10);
        /// <summary>
        /// Counters that keep accumulating across seconds until GetResultAbsolute is called with
        /// resetAfter; this dictionary is also the lock that guards m_LastRecordBeforeReset.
        /// </summary>
        private static readonly TDicoMultiThread<TString, TPerf> m_DicoAbsolute = new TDicoMultiThread<TString, TPerf>(10);

        private static ITickGenerator m_TickGenerator;
        private static TTimeLogger m_TimeLogger;
        /// <summary>
        /// Replaced with a fresh dictionary on each resetting GetResultAbsolute call, so it only
        /// holds the values of the most recent reset.
        /// </summary>
        private static TDictionary<TString, TPerfRecord> m_LastRecordBeforeReset;

        #endregion

        #region private member

        private TString m_Name;
        private Int32 m_StartedStack;
        private Int64 m_StartedTick;
        /// <summary>
        /// Raw ticks not yet converted; TotalMilliseconds converts them on every read, and
        /// NextSecond moves them into m_TotalMilliseconds for absolute counters.
        /// </summary>
        private Int64 m_TotalTick;
        private Int64 m_TotalCalls;
        /// <summary>
        /// Milliseconds already converted from ticks; added to the converted m_TotalTick on read,
        /// so a reading does not depend on whether NextSecond has run.
        /// </summary>
        private Double m_TotalMilliseconds;
        private Object m_CriticalSection;

        #endregion

        public static ITickGenerator TickGenerator { get { return m_TickGenerator; } }
        public static TTimeLogger TimeLogger { get { return m_TimeLogger; } }

        /// <summary>
        /// Reads the reference under the m_DicoAbsolute lock, the same lock under which
        /// GetResultAbsolute replaces it, so the caller gets the whole dictionary of one reset; it
        /// is the stored instance, not a copy.
        /// </summary>
        public static TDictionary<TString, TPerfRecord> LastRecordBeforeReset { get { TDictionary<TString, TPerfRecord> result; lock (m_DicoAbsolute) { result = m_LastRecordBeforeReset; } return result; } }
        /// <summary>
        /// True once Init_IFN has stored a tick generator; later Init_IFN calls cannot change it.
        /// </summary>
        public static Boolean IsInitialized { get { return (m_TickGenerator != null); } }

        #region TTPerf

        internal TPerf(TString name)
            : base()
        {
            m_Name = name;
            m_StartedStack = 0;
            m_StartedTick = 0;
            m_TotalTick = 0;
            m_TotalCalls = 0;
            m_TotalMilliseconds = 0.0;
            m_CriticalSection = new Object();
        }

        private void PrivateStart()
        {
            lock (m_CriticalSection)
            {
                m_StartedStack++;
                if (m_StartedStack == 1)
                {
                    m_StartedTick = m_TickGenerator.GetCurrentTick();
                }
            }
        }

        private void PrivateStop()
        {
            lock (m_CriticalSection)
            {
                m_StartedStack--;
                if (m_StartedStack == 0)
                {
                    m_TotalTick = m_TotalTick + (m_TickGenerator.GetCurrentTick() - m_StartedTick);
                    m_TotalCalls++;
                }
            }
        }

        public static void Start(
            String name
            )
        {
        }

        public static void Stop(
            String name
        )
        {
        }

        public static void Start(
            TString name
        )
        {
        }

        public static void Stop(
            TString name
        )
        {
        }

        /// <summary>
        /// Sums converted and unconverted time, e.g. 3.0 ms already folded plus ticks worth 1.5 ms
        /// gives 4.5 ms.
        /// </summary>
        public double TotalMilliseconds()
        {
            double result;
            lock (m_CriticalSection)
            {
                result = m_TotalMilliseconds + m_TickGenerator.GetMillisecondsFromTick(m_TotalTick);
            }
            return result;
        }

        private long TotalCalls()
        {
            long result;
            lock (m_CriticalSection)
            {
                result = m_TotalCalls;
            }
            return result;
        }

        /// <summary>
        /// Clears only the accumulated totals; the name and the lock object are kept, so the same
        /// instance stays in its dictionary.
        /// </summary>
        public void Reset()
        {
            lock (m_CriticalSection)
            {
                m_TotalTick = 0;
                m_TotalCalls = 0;
                m_TotalMilliseconds = 0d;
            }
        }

        /// <summary>
        /// Absolute counters are converted before the per-second snapshot; locks are taken as
        /// m_DicoResultLastSecond then m_Dico, and each counter's own lock is taken inside them.
        /// </summary>
        public static void NextSecond()
        {
            TPerfRecord pair;

            lock (m_DicoAbsolute)
            {
                foreach (TString key in m_DicoAbsolute.Keys)
                {
                    // Moving ticks into milliseconds and zeroing them leaves the value returned by
                    // TotalMilliseconds unchanged.
                    m_DicoAbsolute[key].m_TotalMilliseconds += m_TickGenerator.GetMillisecondsFromTick(m_DicoAbsolute[key].m_TotalTick);
                    m_DicoAbsolute[key].m_TotalTick = 0;
                }
            }

            lock (m_DicoResultLastSecond)
            {
                // Keys that vanished from m_Dico do not survive from the previous second.
                m_DicoResultLastSecond.Clear();
                lock (m_Dico)
                {
                    foreach (TString key in m_Dico.Keys)
                    {
                        pair = new TPerfRecord();
                        pair.NbMilliseconds = m_Dico[key].TotalMilliseconds();
                        pair.NbCalls = m_Dico[key].TotalCalls();
                        m_DicoResultLastSecond[key] = pair;

                        // Reset right after reading, so each snapshot covers only the time since
                        // the previous NextSecond.
                        m_Dico[key].Reset();
                    }
                }
            }
        }

        /// <summary>
        /// Copies entry by entry under the lock, so the caller can iterate the result while
        /// NextSecond rebuilds the snapshot.
        /// </summary>
        public static TDictionary<TString, TPerfRecord> GetResult()
        {
            TDictionary<TString, TPerfRecord> result = new TDictionary<TString, TPerfRecord>();
            lock (m_DicoResultLastSecond)
            {
                foreach (TString key in m_DicoResultLastSecond.Keys)
                {
                    result[key] = m_DicoResultLastSecond[key];
                }
            }
            return result;
        }

        public static TDictionary<TString, TPerfRecord> GetResultAbsolute(Boolean resetAfter)
        {
            return GetResultAbsolute(resetAfter, 0.0);
        }

        /// <summary>
        /// minTimeMs filters only the returned dictionary; with resetAfter every counter is still
        /// recorded and reset. With minTimeMs 5, a 3 ms counter is missing from the result but
        /// saved in m_LastRecordBeforeReset and zeroed.
        /// </summary>
        public static TDictionary<TString, TPerfRecord> GetResultAbsolute(Boolean resetAfter, Double minTimeMs)
        {
            TDictionary<TString, TPerfRecord> result = new TDictionary<TString, TPerfRecord>();
            Double milliseconds;

            lock (m_DicoAbsolute)
            {
                if(resetAfter)
                {
                    m_LastRecordBeforeReset = new TDictionary<TString, TPerfRecord>();
                }

                foreach (TString key in m_DicoAbsolute.Keys)
                {
                    milliseconds = m_DicoAbsolute[key].TotalMilliseconds();
                    if (milliseconds >= minTimeMs)
                    {
                        result[key] = new TPerfRecord(milliseconds, m_DicoAbsolute[key].m_TotalCalls);
                    }

                    if(resetAfter)
                    {
                        m_LastRecordBeforeReset[key] = new TPerfRecord(milliseconds, m_DicoAbsolute[key].m_TotalCalls);

                        m_DicoAbsolute[key].Reset();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The filter is compared as a lowercase substring of each key; the read goes through
        /// GetResultAbsolute with no minimum, so resetAfter resets all counters, including those
        /// the filter hides.
        /// </summary>
        public static String GetResultAbsoluteAsString(Boolean resetAfter, String filter)
        {
            TDictionary<TString, TPerfRecord> allResultAbsolute = GetResultAbsolute(resetAfter);
            TSortedSet<TString> files = new TSortedSet<TString>(); // from biggest to smallest
            foreach (TString f in allResultAbsolute.Keys)
            {
                if (f.ToLower().Contains(filter.ToLower()))
                {
                    TPerfRecord result = allResultAbsolute[f];
                    files.Add(f, result.NbMilliseconds);
                }
            }

            StringBuilder textFile = new StringBuilder();
            // Repeatedly removes the largest entry, so lines come out from longest to shortest
            // total time.
            while (!files.IsEmpty())
            {
                TString filename = files.RemoveBigest();
                TPerfRecord result = allResultAbsolute[filename];
                // Counters with no completed call are left out of the text.
                if (result.NbCalls > 0)
                {
                    // Invariant culture with two decimals, e.g. 12 calls and 3.456 ms gives "name:
                    // 12 calls, 3.46ms".
                    textFile.AppendLine(filename + ": " + result.NbCalls + " calls, " + result.NbMilliseconds.ToString("F2", CultureInfo.InvariantCulture) + "ms");
                }
            }

            return textFile.ToString();
        }

        /// <summary>
        /// Only the first call takes effect: it starts the given generator and builds the shared
        /// TTimeLogger on it; later calls are ignored, even with a different generator.
        /// </summary>
        public static void Init_IFN(ITickGenerator tickGenerator)
        {
            if (m_TickGenerator == null)
            {
                m_TickGenerator = tickGenerator;
                m_TickGenerator.Start();
                m_TimeLogger = new TTimeLogger(m_TickGenerator);
            }
        }

        private static TPerf PrivateGetOrCreate(TString name)
        {
            TPerf result;
            TDicoMultiThread<TString, TPerf> dico = m_DicoAbsolute;
            lock (dico)
            {
                if (!dico.TryGetValue(name, out result))
                {
                    result = new TPerf(name);
                    dico[name] = result;
                }
            }
            return result;
        }

        #endregion
    }

    /// <summary>
    /// Plain value pair of time and call count; being a struct, each copy handed out is independent
    /// of the counters.
    /// </summary>
    public struct TPerfRecord
    {
        public TPerfRecord(double nbMilliseconds, long nbCalls)
        {
            NbMilliseconds = nbMilliseconds;
            NbCalls = nbCalls;
        }

        public double NbMilliseconds;
        public long NbCalls;
    }

    #endregion
}
