/*
 * Collects timing records from several threads under one lock. Each thread registers a name, may
 * switch to a name_phase key, and logs named, colored steps; frame changes are logged per world.
 * All records go into TLimitedFIFOSet instances created with 10000. GetData copies everything into
 * a TTimeLoggerData while holding the lock. It first waits until each thread's newest record has a
 * nonzero absolute time, then trims trailing records that still read 0. MaxTimeMs on that snapshot
 * gives the latest readable time. The logging methods and SetThreadData carry
 * Conditional("SILVERLIGHT"), so calls to them compile only where that symbol is defined.
 */
using Common.Base;
using Common.Generic;
using System.Diagnostics;
using System.Threading;

namespace Common.RealTime
{
	public class TTimeLoggerData : TSuper
	{
		/// <summary>
		/// Null until SetFrameChangeList runs, and MaxTimeMs reads it without a null check, so a
		/// snapshot must go through SetFrameChangeList before MaxTimeMs is called, as GetData does.
		/// </summary>
		private TList<TTickTime> m_FrameChangeList;
		public TList<TTickTime> FrameChangeList  {  get {  return m_FrameChangeList;  }  }
		private TDictionary<TString, TList<TimeRecord> > m_DicoThreadToTimeRecord;
		public TDictionary<TString, TList<TimeRecord> > DicoThreadToTimeRecord { get { return m_DicoThreadToTimeRecord; } }
		public readonly ITickGenerator TickGenerator;
		
		public TTimeLoggerData(ITickGenerator tickGenerator)
		{
			m_DicoThreadToTimeRecord = new TDictionary<TString, TList<TimeRecord>>();
			TickGenerator = tickGenerator;
		}
		
		
		/// <summary>
		/// Starts from the newest frame change, then takes the newest record of each thread and
		/// keeps the largest. Example: frame change at 120 ms, thread A ending at 150 ms, thread B
		/// ending at 0 gives 150. With no frame changes and no records it returns 0.
		/// </summary>
		public double MaxTimeMs()
		{
			double time = 0;
			
			if (m_FrameChangeList.Count > 0)
			{
				TTickTime lastFrameChange = m_FrameChangeList[m_FrameChangeList.Count - 1];
				time = lastFrameChange.GetAbsoluteTimeInMilliseconds(TickGenerator);
			}
		
			string threadName;
			foreach(TString theThreadName in m_DicoThreadToTimeRecord.Keys)
			{
				threadName = theThreadName;
				if (m_DicoThreadToTimeRecord[threadName].Count > 0)
				{
					TTickTime time0 = m_DicoThreadToTimeRecord[threadName][m_DicoThreadToTimeRecord[threadName].Count - 1].Time; // the last event get recorded first
					double time2 = time0.GetAbsoluteTimeInMilliseconds(TickGenerator);
					// A time of 0 marks a record that cannot be read yet, so it never replaces the
					// running maximum.
					if (time2 != 0 && time2 > time)
						time = time2;
				}
			}
			
			return time;
		}
		
		/// <summary>
		/// Keeps the given list and removes, in place, trailing entries whose absolute time reads
		/// 0. Example: five entries where the last two read 0 leaves i at 2 and removes two entries
		/// starting at index 3.
		/// </summary>
		internal void SetFrameChangeList(TList<TTickTime> frameChangeList)
		{
			m_FrameChangeList = frameChangeList;
			if (frameChangeList.Count > 0)
			{
				// remove not log yet items. Only "old" item can be safely read
				int i = m_FrameChangeList.Count - 1;
				while(i >= 0 && m_FrameChangeList[i].GetAbsoluteTimeInMilliseconds(TickGenerator) == 0)
					--i;
				// If every entry reads 0, i ends at -1 and the whole list is cleared.
				m_FrameChangeList.RemoveRange(i + 1, m_FrameChangeList.Count - (i + 1));
			}
		}
		
		/// <summary>
		/// Same trailing trim as SetFrameChangeList, then stores the list under the thread key,
		/// replacing any earlier one. Because of the Conditional attribute, GetData's call here
		/// exists only in SILVERLIGHT builds.
		/// </summary>
		[Conditional("SILVERLIGHT")]
		internal void SetThreadData(string threadName, TList<TimeRecord> threadTimeRecord)
		{
			// remove not log yet items. Only "old" item can be safely read
			int i = threadTimeRecord.Count - 1; // remember the last event get recorded first
			while(i >= 0)
			{
				TTickTime time2 = threadTimeRecord[i].Time;
				if (time2.GetAbsoluteTimeInMilliseconds(TickGenerator) == 0)
				 	--i;
				else
					break;
			}
			// When every record reads 0, i is -1 and nothing is removed, so the list is stored
			// untrimmed, unlike the frame list, which is emptied in that case.
			if (i >= 0)
				threadTimeRecord.RemoveRange(i + 1, threadTimeRecord.Count - (i + 1));
			m_DicoThreadToTimeRecord[threadName] = threadTimeRecord;
		}
	}
	
	public class TTimeLogger : TSuper
	{
		private ITickGenerator m_TickGenerator;
		/// <summary>
		/// Keyed by the plain thread name or by name_phase; a key must be created here before
		/// LogStep will record under it.
		/// </summary>
		private TDicoMultiThread<string /*names of the thread*/, TLimitedFIFOSet<TimeRecord> > m_DicoToTimeRecord;
		private TLimitedFIFOSet<TTickTime> m_FrameChange;
		/// <summary>
		/// Base name per thread; SetThreadPhase builds its name_phase key from this entry.
		/// </summary>
		private TDictionary<Thread/*threadId*/, string /*name of thread*/> m_DicoThreadToName;
		/// <summary>
		/// The key LogStep writes under for the calling thread.
		/// </summary>
		private TDictionary<Thread/*threadId*/, string /*name of thread+phase*/> m_DicoThreadToNameAndPhase;
		/// <summary>
		/// The single lock shared by every logging call and by GetData.
		/// </summary>
		private object m_CriticalSection;
		
		public TTimeLogger(ITickGenerator tickGenerator)
		{
			m_TickGenerator = tickGenerator;
			m_DicoToTimeRecord = new TDicoMultiThread<string, TLimitedFIFOSet<TimeRecord> >(20);
			m_FrameChange = new TLimitedFIFOSet<TTickTime>(10000);
			m_CriticalSection = new object();
			m_DicoThreadToNameAndPhase = new TDictionary<Thread, string>();
			m_DicoThreadToName = new TDictionary<Thread, string>();
		}

		/// <summary>
		/// Creates the record set for the name if absent and maps the calling thread to it both as
		/// base name and as current key. Calling it again with a known name keeps the existing
		/// records.
		/// </summary>
		[Conditional("SILVERLIGHT")]
		public void SetThreadNameAndPhase(string name)
		{
			lock(m_CriticalSection)
			{
				if (m_DicoToTimeRecord.ContainsKey(name) == false)
					m_DicoToTimeRecord[name] = new TLimitedFIFOSet<TimeRecord>(10000);
				m_DicoThreadToName[Thread.CurrentThread] = name;
				m_DicoThreadToNameAndPhase[Thread.CurrentThread] = name; // it will get reset by the first phase change		
			}
		}

		[Conditional("SILVERLIGHT")]
		public void SetThreadName(string name)
		{
			lock(m_CriticalSection)
			{
				if (m_DicoToTimeRecord.ContainsKey(name) == false)
					m_DicoToTimeRecord[name] = new TLimitedFIFOSet<TimeRecord>(10000);
				m_DicoThreadToName[Thread.CurrentThread] = name;
				m_DicoThreadToNameAndPhase[Thread.CurrentThread] = name; // it will get reset by the first phase change		
			}
		}
		
		/// <summary>
		/// Needs a prior SetThreadName or SetThreadNameAndPhase on the same thread for the
		/// base-name lookup. Example: base "Render" with phase "Draw" gives the key "Render_Draw".
		/// </summary>
		[Conditional("SILVERLIGHT")]
		public void SetThreadPhase(string phaseName)
		{
			lock(m_CriticalSection)
			{
				string name = m_DicoThreadToName[Thread.CurrentThread];
				string newName = name + "_" + phaseName;
				if (m_DicoToTimeRecord.ContainsKey(newName) == false)
					m_DicoToTimeRecord[newName] = new TLimitedFIFOSet<TimeRecord>(10000);
				m_DicoThreadToNameAndPhase[Thread.CurrentThread] = newName;
			}
		}
		
			
		/// <summary>
		/// Does nothing for a thread with no registered key. The current tick, step name and color
		/// go into one TimeRecord.
		/// </summary>
		[Conditional("SILVERLIGHT")]
		public void LogStep(string step, byte r, byte g, byte b)
		{
			lock(m_CriticalSection)
			{
				if (m_DicoThreadToNameAndPhase.ContainsKey(Thread.CurrentThread) && m_DicoToTimeRecord.ContainsKey(m_DicoThreadToNameAndPhase[Thread.CurrentThread]))
				{
					string thisName = m_DicoThreadToNameAndPhase[Thread.CurrentThread];
					TLimitedFIFOSet<TimeRecord> time = m_DicoToTimeRecord[thisName];
					// A step equal to the last recorded one is skipped, so repeated calls for the
					// same step keep only its first time.
					if (time.Count == 0 || time.Last().Step != step)
					{
						TimeRecord tr = new TimeRecord(m_TickGenerator.GetCurrentTime(), step, r, g, b);
						if (time.Count == 0 || tr.Time.IsGreaterOrEqualThan(time.Last().Time))
							time.Add(tr);
						else
							time.Add(time.Last()); // you must record something to make sure that Count is advancing
					}
				}
			}
		}
		
		/// <summary>
		/// Unlike LogStep, needs no registered thread; it stamps the current tick with the world
		/// name and optional extra text.
		/// </summary>
		[Conditional("SILVERLIGHT")]
		public void LogCurrentFrameChange(string worldName, string additionalInfoOrNull)
		{
			lock(m_CriticalSection)
			{
				TTickTime tickTime = m_TickGenerator.GetCurrentTime();
				tickTime.WorldName = worldName;
				tickTime.AdditionalInfoOrNull = additionalInfoOrNull;
				m_FrameChange.Add(tickTime);
			}
		}

		/// <summary>
		/// Holds the lock for the whole copy, so logging calls from other threads block until it
		/// returns.
		/// </summary>
		public TTimeLoggerData GetData()
		{
			TTimeLoggerData res = new TTimeLoggerData(m_TickGenerator);
			lock(m_CriticalSection)
			{
				res.SetFrameChangeList(m_FrameChange.GetAll());
			
				foreach(string threadName in m_DicoToTimeRecord.Keys)
				{
					TList<TimeRecord> threadTimeRecord = m_DicoToTimeRecord[threadName].GetAll();
					// Spins in 1 ms sleeps until the newest record's absolute time becomes
					// nonzero. An empty set passes straight through.
					while (threadTimeRecord.Count > 0 && threadTimeRecord[threadTimeRecord.Count - 1].Time.GetAbsoluteTimeInMilliseconds(m_TickGenerator) == 0)
						Thread.Sleep(1);
					
					res.SetThreadData(threadName, threadTimeRecord);
				}
			}
			
			return res;
		}
	}
}
