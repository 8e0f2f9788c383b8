/*
 * Base class for game objects, bundling process-wide random helpers, static switches and
 * dictionaries for allocation and heap statistics, a cached readable name for generic types, and
 * ODX naming for instances. The random helpers share one Random behind one spin lock, so every
 * caller in the process draws from a single sequence.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Common.Generic;
using Common.Interface;
using Common.ODX;
using Common.Unit;

public class TSuper {
    public static ILog LogAllAllocLogger;
    public static bool USE_CLIENT_MEMORY_CACHE_ALLOC_OPTIM = false;
    public static bool FULL_CHECK_LIST_MEMBERUNIQUE = false;
    /// <summary>
    /// Random is not thread-safe, so every draw goes through m_RandomSpinLock.
    /// </summary>
    private static Random m_Random = new Random();
    private static TSpinLock m_RandomSpinLock = new TSpinLock();

    public static double RandomDoubleBetweenZeroAndOne() {
        m_RandomSpinLock.Acquire();
        double result = m_Random.NextDouble();
        m_RandomSpinLock.Release();
        return result;
    }

    public static double RandomDoubleBetweenMinusOneAndOne() {
        m_RandomSpinLock.Acquire();
        // Maps NextDouble's [0,1) onto [-1,1): 0.25 gives (0.25 - 0.5) * 2 = -0.5, and 0 gives -1.
        double result = (m_Random.NextDouble() - 0.5f) * 2;
        m_RandomSpinLock.Release();
        return result;
    }

    /// <summary>
    /// Returns a value in [0, limit) from Random.Next.
    /// </summary>
    public static int RandomIntBetweenZeroAnd(int limit) {
        // Limit 0 returns 0 directly, without taking the lock.
        if (limit == 0) {
            return 0;
        }
        m_RandomSpinLock.Acquire();
        int result = m_Random.Next(limit);
        m_RandomSpinLock.Release();
        return result;
    }

    public static bool KEEP_ALL_OBJ_IN_A_LIST = false;
    public static bool KEEP_ALLOCATE_STATISTICS = false;
    public static bool KEEP_ALLOCATE_STACK = false;
    public static bool KEEP_BIG_CONTAINER_STATISTICS = false;
    public static bool KEEP_REFERENCE_GRAPH = false;
    private static List<KeyValuePair<WeakReference, StackTrace>> m_AllList = new List<KeyValuePair<WeakReference, StackTrace>>();
    public static List<KeyValuePair<WeakReference, StackTrace>> AllList { get { return m_AllList; } }

    /// <summary>
    /// Built during static initialisation with KEEP_ALLOCATE_STACK as it is then, false, because
    /// that field is initialised earlier in the text; setting the flag later does not change this
    /// counter.
    /// </summary>
    private static TDicoHitCounter<string> m_DicoAllocate = new TDicoHitCounter<string>(KEEP_ALLOCATE_STACK, true);

    public static TDicoHitCounter<string> DicoAllocate { get { return m_DicoAllocate; } }

    private static TDicoHitCounter<string> m_DicoBigAlloc = new TDicoHitCounter<string>(true, false);

    public static TDicoHitCounter<string> DicoBigAlloc { get { return m_DicoBigAlloc; } }

    public static readonly Dictionary<Type, int> DicoHeap = new Dictionary<Type, int>();
    public static readonly Dictionary<Type, int> DicoHeapDelta = new Dictionary<Type, int>();
    public static readonly Dictionary<string, int> DicoHeapDeltaStr = new Dictionary<string, int>();
    static readonly Dictionary<object, int> DicoBigContainer = new Dictionary<object, int>();
    public static readonly List<WeakReference> ReferenceGraphList = new List<WeakReference>();
    public static TDicoHitCounter<string> DicoDeltaPreciseWithStack = new TDicoHitCounter<string>(true, false);

    /// <summary>
    /// 1 when KEEP_ALLOCATE_STATISTICS is on, otherwise 100.
    /// </summary>
    public static int GranularityAllocateStatistics {
        get {
            return KEEP_ALLOCATE_STATISTICS ? 1 : 100;
        }
    }

    static Dictionary<Type, string> m_DicoGenericTypeToName = new Dictionary<Type, string>();

    public static byte[] AllocByteArray(long size) {
        return new byte[size];
    }

    public static void IncHeapCounter(object obj) {
    }

    public static void IncTypeHeapCounter(Type type) {
    }

    public static void IncTypeHeapCounterStr(string str) {
    }

    public static void DecHeapCounter(Type type, int nb) {
    }

    public static void DecHeapCounter(Type type) {
    }

    public static void AddToBigContainerStatistics_IFN(object container, int count) {
    }

    public static void RemoveFromBigContainerStatistics_IFN(object container, int count) {
    }

    public static string GetBigContainerStatistics() {
        string result = "";
        return result;
    }

    /// <summary>
    /// Example: Dictionary&lt;string,int&gt; yields "Dictionary`2&lt;String,Int32,&gt;", since
    /// Type.Name keeps the arity suffix and each argument name is followed by a comma; non-generic
    /// types return FullName and are not cached.
    /// </summary>
    public static string GetDisplayableTypeName(Type type) {
        if (type.IsGenericType) {
            string result;
            // The lock lets concurrent callers share the cache; a name is built once per generic
            // type and reused after that.
            lock (m_DicoGenericTypeToName) {
                if (!m_DicoGenericTypeToName.TryGetValue(type, out result)) {
                    result = type.Name + "<";
                    foreach (Type genericType in type.GetGenericArguments()) {
                        result += genericType.Name + ",";
                    }
                    result += ">";
                    m_DicoGenericTypeToName[type] = result;
                }
            }
            return result;
        } else {
            return type.FullName;
        }
    }

    public static void AddAllocateCounter_IFN(Type type) {
    }

    public static void AddAllocateCounter_IFN(string name) {
    }

    /// <summary>
    /// Asks the ODX singleton's database for this object's name and returns the result as given.
    /// </summary>
    public string ODXName() {
        return TODX.GetSingleton().ODXDatabase.GetObjectName_IFP(this);
    }

    internal void LaunchOnLoaded() {
    }
}
