/*
 * Runs unit path searches on a worker thread fed by a shared job queue. AddSearch can be called
 * from any thread. It flags any queued job for the same unit as cancelled, puts the new job at the
 * front for avatar units or at the back otherwise, and returns the new job's id. Start creates the
 * worker through the thread scheduler, with ThreadProc as its body. Each call of ThreadProc takes
 * up to three live jobs under the queue lock, runs their searches while holding the world reader
 * lock, then reports each result through the job's callback. Stop must follow Start, as it shuts
 * down and joins the handle that Start created.
 */
using System;

using Common.Delaunay;
using Common.Generic;
using Common.Geom;
using Common.Lib;
using Common.Unit;
using Common.World;
using Common.Interface;

namespace Common.Service
{
  public class TSearchPathManager : TSuper
  {
    /// <summary>
    /// Success and failure counts for the two search kinds. They change only through the internal
    /// Inc methods at the end of the class and are read through the matching properties.
    /// </summary>
    private int m_NbCDTSearchSucceed;
    public int NbCDTSearchSucceed
    {
      get { return m_NbCDTSearchSucceed; }
    }
    private int m_NbCDTSearchFailed;
    public int NbCDTSearchFailed
    {
      get { return m_NbCDTSearchFailed; }
    }

    private int m_NbHexaSearchSucceed;
    public int NbHexaSearchSucceed
    {
      get { return m_NbHexaSearchSucceed; }
    }
    private int m_NbHexaSearchFailed;
    public int NbHexaSearchFailed
    {
      get { return m_NbHexaSearchFailed; }
    }

    /// <summary>
    /// Set by Start and cleared by Stop, so it is null before Start and after Stop.
    /// </summary>
    private TThreadHandle m_ThreadHandle;

    private TWorld m_WorldSlave;
    private readonly ILog Logger;
    /// <summary>
    /// Shared between AddSearch and the worker thread; every read or change of it, including the
    /// count in QueueLength, is done inside a lock on the list itself.
    /// </summary>
    private TList<TSearchPathJob> m_Queue;
    public int QueueLength
    {
      get
      {
        lock (m_Queue)
        {
          return m_Queue.Count;
        }
      }
    }

    /// <summary>
    /// Starts at 1 and grows by one per AddSearch, so each job added to this manager gets a new id.
    /// </summary>
    private int m_NextJobId;

    public TSearchPathManager(TWorld worldSlave, ILog log)
    {
      m_WorldSlave = worldSlave;
      this.Logger = log;
      m_NextJobId = 1;
      m_Queue = new TList<TSearchPathJob>();
    }

    public void Start()
    {
      m_ThreadHandle = TThreadScheduler.GetSingleton().CreateThread(m_WorldSlave.Name + " SearchPathManager", ThreadProc);
      m_ThreadHandle.Start();
    }

    public void Stop()
    {
      m_ThreadHandle.AskShutdown();
      m_ThreadHandle.Join();
      m_ThreadHandle = null;
    }

    // 0 = Ok, something has been done, quick
    // 5 = Nothing has been done, relax a medium quantity

    // if any path to compute, then don't sleep
    private int ThreadProc()
    {
      // Stays false, and the pass returns 5, when the world has no client data or when no dequeued
      // job was live.
      bool something_done = false;

      if (m_WorldSlave.WorldClientData != null)
      {
        TSearchPathJob job1 = null;
        TSearchPathJob job2 = null;
        TSearchPathJob job3 = null;

        TFuture<TDelaunayCurve> fut1 = null;
        TFuture<TDelaunayCurve> fut2 = null;

        TDelaunayCurve path1 = null;
        TDelaunayCurve path2 = null;
        TDelaunayCurve path3 = null;

        // Each search in one pass writes its own flag through its out parameter, so each
        // callback gets the value from its own job's search.
        Boolean originAndDestinationFound1 = false;
        Boolean originAndDestinationFound2 = false;
        Boolean originAndDestinationFound3 = false;
        try
        {
          // protect against edith death
          m_WorldSlave.WorldReaderWriterLock.AcquireReaderLock();
          // Each loop pops jobs until it finds a live one (non-null, with a unit, not cancelled)
          // or the queue runs dry. If the queue runs dry, the variable keeps the last popped job,
          // which may be dead, so the same checks are repeated after the lock is released. With
          // one live job queued in multithread mode, only job1 is set and job2 and job3 stay null.
          lock (m_Queue)
          {
            if (TThreadScheduler.GetSingleton().IsMultithread)
            {
              while (m_Queue.Count > 0)
              {
                job1 = m_Queue.Dequeue();
                if (job1 != null && job1.Unit != null && !job1.IsCancelled)
                  break;
              }

              while (m_Queue.Count > 0)
              {
                job2 = m_Queue.Dequeue();
                if (job2 != null && job2.Unit != null && !job2.IsCancelled)
                  break;
              }
              while (m_Queue.Count > 0)
              {
                job3 = m_Queue.Dequeue();
                if (job3 != null && job3.Unit != null && !job3.IsCancelled)
                  break;
              }
            }
            else
            {
              // if we are not multithread : do only the most urgent job
              while (m_Queue.Count > 0)
              {
                job3 = m_Queue.Dequeue();
                if (job3 != null && job3.Unit != null && !job3.IsCancelled)
                  break;
              }
            }
          }

          // Jobs 1 and 2 are handed to the scheduler as futures, while job3 is searched here on
          // the worker thread. In single-thread mode only job3 is ever filled.
          if (job1 != null && job1.Unit != null && !job1.IsCancelled)
          {
            fut1 = TThreadScheduler.GetSingleton().CreateFuture<TDelaunayCurve>("SearchPath", () =>
            {
              return job1.Unit.SearchPath(job1.Destination, job1.LimitRadius, job1.NbAttempt, out originAndDestinationFound1);
            });

            something_done = true;

          }

          if (job2 != null && job2.Unit != null && !job2.IsCancelled)
          {
            fut2 = TThreadScheduler.GetSingleton().CreateFuture<TDelaunayCurve>("SearchPath", () =>
            {
              return job2.Unit.SearchPath(job2.Destination, job2.LimitRadius, job2.NbAttempt, out originAndDestinationFound2);
            });

            something_done = true;
          }

          if (job3 != null && job3.Unit != null && !job3.IsCancelled)
          {
            path3 = job3.Unit.SearchPath(job3.Destination, job3.LimitRadius, job3.NbAttempt, out originAndDestinationFound3);
            something_done = true;
          }

          // The futures are converted to their curves only after job3's search; an exception
          // anywhere in the try block leaves the paths not yet obtained as null.
          if (fut1 != null)
          {
            path1 = (TDelaunayCurve)fut1;
          }

          if (fut2 != null)
          {
            path2 = (TDelaunayCurve)fut2;
          }
        }
        catch (Exception ex) { m_WorldSlave.Logger.LogException(ex, () => "TSearchPathManager.ThreadProc"); }
        finally
        {
          // protect against edith death
          m_WorldSlave.WorldReaderWriterLock.ReleaseReaderLock();
        }

        // Callbacks run after the reader lock is released, and for every job taken from the queue,
        // even one whose search was skipped or threw; in that case the path passed is null.
        if (job1 != null)
        {
          job1.OnPathFound.OnPathFound(job1.JobId, path1, originAndDestinationFound1);
        }

        if (job2 != null)
        {
          job2.OnPathFound.OnPathFound(job2.JobId, path2, originAndDestinationFound2);
        }

        if (job3 != null)
        {
          job3.OnPathFound.OnPathFound(job3.JobId, path3, originAndDestinationFound3);
        }
      }


      if (!something_done)
        return 5;
      else
        return 0;
    }

    // for human players
    // Overrides previous search, if any
    // limitRadius = -1 mean infinite search
    public int AddSearch(TUnit unit, TVector2D destination, double limitRadius, int nbAttempt, IOnPathFound onPathFound)
    {
      // Cancelling only flags older jobs of the same unit. They stay in the queue until ThreadProc
      // pops and skips them, so the queue can hold several entries for one unit but only the
      // newest is live.
      lock (m_Queue)
      {
        // if search exists already, cancel the old
        foreach (TSearchPathJob job in this.m_Queue)
        {
          // there exist only a small number of searches queued (usually 0)
          if (job.Unit == unit)
            job.IsCancelled = true;
        }

        // The job gets the current counter value, and the counter then moves past it; for example,
        // the first call gives the job id 1, leaves the counter at 2 and returns 1.
        TSearchPathJob newJob = new TSearchPathJob(m_NextJobId, unit, destination, limitRadius, nbAttempt, onPathFound);

        // human player, want quick answer.
        if (unit.UnitType.IsAvatar())
          m_Queue.Insert(0, newJob);
        else
          m_Queue.Enqueue(newJob);
        m_NextJobId++;
        return m_NextJobId - 1;
      }
    }

    /// <summary>
    /// Internal hooks for other code in the same assembly to record search outcomes; each adds one
    /// to its counter.
    /// </summary>
    internal void IncHexaSearchSucceed()
    {
      ++m_NbHexaSearchSucceed;
    }

    internal void IncHexaSearchFailed()
    {
      ++m_NbHexaSearchFailed;
    }

    internal void IncCDTSearchSucceed()
    {
      ++m_NbCDTSearchSucceed;
    }

    internal void IncCDTSearchFailed()
    {
      ++m_NbCDTSearchFailed;
    }
  }
}
