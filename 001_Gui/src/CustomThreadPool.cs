using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Runs the frame's heavy work on worker threads. Between BeginParallelSection and
/// EndParallelSection, thread-safe tasks go to the workers when UseMultithreading is on (else they
/// run at once); EndParallelSection waits for them and then runs, on the calling (Unity) thread,
/// the Unity tasks and after that the after-Unity tasks queued meanwhile. Outside a section those
/// two kinds run at once when added on the Unity thread.
/// </summary>
[ThreadSafe]
public sealed class CustomThreadPool
{
    public abstract class ITask
    {
        public abstract string Name { get; }
        public abstract void Action(object param);
    }

    /// <summary>A task that may run on a worker thread.</summary>
    public abstract class IThreadSafeTask : ITask
    {
    }

    private struct Job
    {
        public ITask task;
        public object param;
    }

    private static CustomThreadPool sInstance;
    private static readonly object sInstanceLock = new object();

    public static CustomThreadPool Instance
    {
        get
        {
            lock (sInstanceLock)
            {
                if (sInstance == null)
                    sInstance = new CustomThreadPool();
                return sInstance;
            }
        }
    }

    /// <summary>Stops the worker threads; the next Instance starts afresh.</summary>
    public static void Unload()
    {
        CustomThreadPool pool;
        lock (sInstanceLock)
        {
            pool = sInstance;
            sInstance = null;
        }
        if (pool != null)
            pool.Stop();
    }

    private readonly int mUnityThreadId = Thread.CurrentThread.ManagedThreadId;
    private readonly object mLock = new object();
    private readonly Queue<Job> mWorkerJobs = new Queue<Job>();
    private readonly List<Job> mUnityJobs = new List<Job>();
    private readonly List<Job> mAfterUnityJobs = new List<Job>();
    private List<Thread> mThreads;
    private int mPending;
    private bool mInSection;
    private bool mStopped;

    public bool UseMultithreading { get; set; }

    public int ThreadsNumber
    {
        get { return Math.Max(1, Environment.ProcessorCount - 1); }
    }

    public void BeginParallelSection()
    {
        lock (mLock)
        {
            mInSection = true;
        }
    }

    public void AddTask(IThreadSafeTask task, object param)
    {
        if (UseMultithreading)
        {
            lock (mLock)
            {
                if (mInSection && !mStopped)
                {
                    StartThreads();
                    mWorkerJobs.Enqueue(new Job { task = task, param = param });
                    mPending++;
                    Monitor.PulseAll(mLock);
                    return;
                }
            }
        }
        Run(task, param);
    }

    public void AddUnityTask(ITask task, object param)
    {
        Queue(mUnityJobs, task, param);
    }

    public void AddAfterUnityTasks(IThreadSafeTask task, object param)
    {
        Queue(mAfterUnityJobs, task, param);
    }

    /// <summary>Waits for the section's worker tasks, then runs the queued Unity and after-Unity tasks.</summary>
    public void EndParallelSection()
    {
        Job[] unity, after;
        lock (mLock)
        {
            while (mPending > 0)
                Monitor.Wait(mLock);
            mInSection = false;
            unity = mUnityJobs.ToArray();
            mUnityJobs.Clear();
            after = mAfterUnityJobs.ToArray();
            mAfterUnityJobs.Clear();
        }
        foreach (Job job in unity)
            Run(job.task, job.param);
        foreach (Job job in after)
            Run(job.task, job.param);
    }

    private void Queue(List<Job> queue, ITask task, object param)
    {
        lock (mLock)
        {
            if (mInSection || Thread.CurrentThread.ManagedThreadId != mUnityThreadId)
            {
                queue.Add(new Job { task = task, param = param });
                return;
            }
        }
        Run(task, param);
    }

    private static void Run(ITask task, object param)
    {
        try
        {
            task.Action(param);
        }
        catch (Exception e)
        {
            Log.wtf("Error executing task " + task.Name, e);
        }
    }

    private void StartThreads()
    {
        if (mThreads != null)
            return;
        mThreads = new List<Thread>();
        for (int i = 0; i < ThreadsNumber; i++)
        {
            Thread thread = new Thread(WorkerLoop);
            thread.IsBackground = true;
            thread.Name = "CustomThreadPool " + i;
            mThreads.Add(thread);
            thread.Start();
        }
    }

    private void WorkerLoop()
    {
        while (true)
        {
            Job job;
            lock (mLock)
            {
                while (mWorkerJobs.Count == 0 && !mStopped)
                    Monitor.Wait(mLock);
                if (mStopped)
                    return;
                job = mWorkerJobs.Dequeue();
            }
            Run(job.task, job.param);
            lock (mLock)
            {
                mPending--;
                Monitor.PulseAll(mLock);
            }
        }
    }

    private void Stop()
    {
        lock (mLock)
        {
            mStopped = true;
            Monitor.PulseAll(mLock);
        }
    }
}
