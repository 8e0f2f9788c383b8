using Common.Base;
using Common.RealTime;
using System;
using System.Threading;

namespace Common.Generic
{
  /// <summary>
  /// A value computed by Delegate, read through the implicit conversion to T.
  /// </summary>
  public abstract class TFuture<T> : TSuper
  {
    protected readonly Func <T> Delegate;
    protected bool           m_IsStarted;
    //==========
    public TFuture(Func <T> func)
    {
      this.Delegate = func;
    }
    //==========
    public static implicit operator T(TFuture<T> future)
    {
      return future.Value;
    }
    //==========
    public abstract void Start();
    public abstract bool IsFinished();
    protected abstract T Value{get;}    
  }
  
  //*******************************************
  public class TFutureMultiThread<T> : TFuture<T>
  {
    /// <summary>
    /// Guards m_Value and m_HasValue, and is the monitor that readers wait on.
    /// </summary>
    private object m_CriticalSection;  // object that multi-thread may use to sync
    private T      m_Value;
    private bool   m_HasValue;
    private Exception m_Error;
    //==========
    public TFutureMultiThread(Func <T> func, bool startNow)
    :base(func)
    {
      this.m_CriticalSection = new object();
      this.m_HasValue        = false;
      // When startNow is false, Start must be called before reading Value, or the reader waits for
      // ever.
      if (startNow)
      {
        this.Start();
      }
    }
    //==========
    public TFutureMultiThread(Func <T> func)
    :this(func, true)
    {
    }
    //==========
    public override void Start()
    {
      // NOTE: watchout this, because if ThreadPool is already full, Proc is processed later
      // WARNING: This could be avoid by the use of a system thread
      // This is not a reason that performance may be bad, it would be look as if Proc would be mono-thread
      m_IsStarted = true;
      // Passing this as the state lets the static Proc find its instance without a closure.
      ThreadPool.QueueUserWorkItem(Proc, this);
    }
    //==========
    public override bool IsFinished() 
    {
      bool result;
      object key;
      Monitor.Enter (key = this.m_CriticalSection);
      try
      {
        result = this.m_HasValue;
      }
      finally 
      {
        Monitor.Exit(key);
      }
      return result;
    }
    //==========
    private static void Proc(object stateInfo) // The thread pool creates and manages these threads   
    { 
      TFutureMultiThread<T> future = stateInfo as TFutureMultiThread<T>; 
      object key;
      Monitor.Enter (key = future.m_CriticalSection);
      try
      {
        // The delegate runs while the lock is held, so IsFinished and Value block until it
        // returns; if it throws, the exception is kept and passed on to readers of Value.
        try
        {
          future.m_Value  = future.Delegate();
        }
        catch (Exception e)
        {
          future.m_Error  = e;
        }
        future.m_HasValue = true;
        // Wakes every reader blocked in Value.
        Monitor.PulseAll(future.m_CriticalSection);
      }
      finally 
      {
        Monitor.Exit(key);
      }
    } 
    //==========
    protected override T Value
    {
      get
      {
        T result;
  
        object key;
        Monitor.Enter (key = this.m_CriticalSection);
        try
        {
          // Looping on the flag copes with waking for a reason other than the pulse, and skips
          // waiting if the value is already set.
          while (! this.m_HasValue)
          {
            Monitor.Wait(this.m_CriticalSection);
          }
          if (this.m_Error != null)
          {
            throw new InvalidOperationException("The future's delegate failed.", this.m_Error);
          }
          // m_Value is now done, consume it
          result =  this.m_Value;
        }
        finally 
        {
          Monitor.Exit(key);
        }
        return result;
      }
    }
  }

  //*******************************************
  public class TFutureMonoThread<T> : TFuture<T>
  {
    /// <summary>
    /// The perf key is built once, so Start does not build a string on each run.
    /// </summary>
    private TString    m_PerfKey;
    private T          m_Value;
    private bool       m_IsDone;
    //==========
    public TFutureMonoThread(string name, Func <T> func, bool startNow)
    :base(func)
    {
      this.m_PerfKey = "FutureMonoThread " + name;
      if (startNow)
      {
        this.Start();
      }
    }
    //==========
    public TFutureMonoThread(string name, Func <T> func)
    :this(name, func, true)
    {
    }
    //==========
    public override void Start()
    {
      TPerf.Start(m_PerfKey);
      m_Value = Delegate();
      TPerf.Stop(m_PerfKey);
      m_IsDone = true;
    }
    //==========
    public override bool IsFinished() 
    {
      return m_IsDone;
    }
    //==========
    protected override T Value
    {
      // Does not compute anything; before Start it returns default(T).
      get
        {
          return m_Value;
        }
    }
  }
}
