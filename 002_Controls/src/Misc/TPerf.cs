/*
 * Times the interval between OnUpdate calls for developer users, caches prefabs by name, and runs
 * a background thread that calls TPerf.NextSecond whenever the UTC second changes. TPerfFrame
 * keeps all its state in static fields, so OnUpdate and LogFrameReport share one stopwatch and one
 * running mean. TUnityTickGenerator converts Stopwatch timestamps to milliseconds, and its Stop
 * must follow Start.
 */
using System;
using Common.Generic;
using Common.RealTime;
using UnityEngine;

namespace Misc
{
    public class TPerfFrame
    {
    	/// <summary>
    	/// Created on the first developer OnUpdate call; each later call stops it, records the
    	/// elapsed time and restarts it, so it measures the gap between calls.
    	/// </summary>
    	private static System.Diagnostics.Stopwatch m_Stopwatch;
        private static int m_PreviousCollectionCount0;
        private static int m_PreviousCollectionCount1;
        private static int m_PreviousCollectionCount2;
        private static TList<Common.Generic.TPair<long, TDictionary<Common.Base.TString, Common.RealTime.TPerfRecord>>> m_List = new TList<TPair<long, TDictionary<Common.Base.TString, TPerfRecord>>>();
        private static TSet<Common.Base.TString> m_KeySet = new TSet<Common.Base.TString>();

        private static Common.RealTime.TMeanTimeCalculator m_LastFrameDuration = new Common.RealTime.TMeanTimeCalculator(100, null);

        private static TList<Common.Generic.TTriplet<long, int, TDictionary<Common.Base.TString, Common.RealTime.TPerfRecord>>> m_ListLongFrames = new TList<TTriplet<long, int, TDictionary<Common.Base.TString, Common.RealTime.TPerfRecord>>>();

        /// <summary>
        /// Prints the running mean, then walks m_ListLongFrames backward from the newest entry,
        /// printing at most four: with 10 entries it prints indices 9, 8, 7 and 6.
        /// </summary>
        public static string LogFrameReport()
        {
        	var sb = new System.Text.StringBuilder ();
        	sb.AppendLine ("Mean Frame Length: " + m_LastFrameDuration.Mean ().ToString ("F2") + "ms");
        	if (m_ListLongFrames.Count > 0) {
        		for (int i = m_ListLongFrames.Count-1; i >= 0 && i >= m_ListLongFrames.Count - 4; i--) {
        			sb.AppendLine (m_ListLongFrames [i].First.ToString ("F2") + "ms");
        			sb.AppendLine (m_ListLongFrames [i].Second.ToString () + " GC collections");
        			foreach (var key in m_ListLongFrames[i].Third.Keys) {
        				sb.AppendLine ("-" + key + ": " + m_ListLongFrames[i].Third[key].NbMilliseconds.ToString("F2") + "ms");
        			}
        		}
        	}
        	return sb.ToString ();
        }

        public static void OnUpdate()
        {
        	// Non-developer users skip all bookkeeping, which leaves the previous GC counts and
        	// the stopwatch untouched.
        	bool isDev = Player.TStorageSingleton.GetSingleton ().MsgStructUserDetail.IsDev;
        	if (isDev) {

	            int collectionCount0 = GC.CollectionCount(0);
	            int collectionCount1 = GC.CollectionCount(1);
	            int collectionCount2 = GC.CollectionCount(2);
	            int collectionObjectDelta = collectionCount2 - m_PreviousCollectionCount2 + (collectionCount1 - m_PreviousCollectionCount1) + (collectionCount0 - m_PreviousCollectionCount0);
	            m_PreviousCollectionCount0 = collectionCount0;
	            m_PreviousCollectionCount1 = collectionCount1;
	            m_PreviousCollectionCount2 = collectionCount2;

	            if (m_Stopwatch == null) {
	            	m_Stopwatch = new System.Diagnostics.Stopwatch();
	            	m_Stopwatch.Start();
	            } else {
	            	m_Stopwatch.Stop();
	            	// An interval reaches the mean only while m_List has fewer than 100000 entries
	            	// and InGamePerf is off; the stopwatch restarts either way, so skipped
	            	// intervals are dropped.
	            	if (m_List.Count < 100000 && ! InGameDebug.TDebugConfig.GetSingleton().InGamePerf) {
	            		// ElapsedMilliseconds truncates, so a 16.7 ms gap is recorded as 16.
	            		m_LastFrameDuration.Add(m_Stopwatch.ElapsedMilliseconds);
	            	}
					m_Stopwatch.Reset();
	            	m_Stopwatch.Start ();
	            }
	        }
        }

        public static void Save()
        {
        }

    }


    public class TPrefabLoader
    {
        public TPrefabLoader() {}
        private static TDictionary<string, GameObject> m_Dico = new TDictionary<string, GameObject>();
        /// <summary>
        /// On a miss, loads every asset under the Prefabs resources folder and caches any
        /// GameObject with the requested name, and the last match wins. Names with no match are not
        /// cached, so each such lookup reloads the whole folder and returns null.
        /// </summary>
        public static GameObject GetPrefab(string model)
        {
            if (!m_Dico.ContainsKey(model))
            {
                Loader.TLoaderSingleton.GetSingleton().Logger.Log(-1, () => "Load prefab: " + model);
        
                var r = Resources.LoadAll("Prefabs");
                foreach (var obj in r)
                {
                    if (obj is GameObject && (obj as GameObject).name == model)
                    {
                        m_Dico[model] = obj as GameObject;
                    }

                }
            }
            if (m_Dico.ContainsKey(model))
            {
                return m_Dico[model];
            }

            return null;
        }

    }

    public class TUnityTickGenerator : TSuper, ITickGenerator
    {
        private int m_LastShotSecond;
        private bool m_StopAsked;
        private long m_StartTick;
        private System.Threading.Thread m_Thread;

        public TUnityTickGenerator()
        {
            m_LastShotSecond = DateTime.UtcNow.Second;
            m_StopAsked = false;
            m_StartTick = GetCurrentTick();
        }

        public void Start()
        {
            m_StopAsked = false;
            // TickIncProc runs until Stop sets m_StopAsked; Stop then joins and releases this
            // thread.
            m_Thread = new System.Threading.Thread(TickIncProc);
            m_Thread.Start();
            TSuper.IncHeapCounter(m_Thread);

        }

        public void Stop()
        {
            m_StopAsked = true;
            m_Thread.Join();
            m_Thread = null;
            DecHeapCounter(typeof(System.Threading.Thread));
        }

        private void TickIncProc()
        {
            while (! m_StopAsked)
            {
                // Polls about every millisecond; the change test also fires on the wrap from
                // second 59 to 0.
                System.Threading.Thread.Sleep(1);
                if (m_LastShotSecond != DateTime.UtcNow.Second)
                {
                    m_LastShotSecond = DateTime.UtcNow.Second;
                    Common.RealTime.TPerf.NextSecond();
                }
            }
        }

        public long GetCurrentTick()
        {
            return System.Diagnostics.Stopwatch.GetTimestamp();
        }

        public double  GetMillisecondsFromTick(long tick)
        {
            // With a frequency of 10000000 ticks per second, 25000000 ticks give 2500 ms.
            double ms = (1000.0 * (double)(tick)) / System.Diagnostics.Stopwatch.Frequency;
            return ms;
        }

        public long NbTickInLastSecond()
        {
            return System.Diagnostics.Stopwatch.Frequency;
        }

        public Common.RealTime.TTickTime GetCurrentTime()
        {
            return new Common.RealTime.TTickTime(GetCurrentTick() - m_StartTick);
        }

        /// <summary>
        /// Always yields zero ticks and success, whatever second is asked for.
        /// </summary>
        public bool NbTickInSecond(int second, out long nbTickInLastSecond)
        {
            nbTickInLastSecond = 0;
            return true;
        }
    }


}
