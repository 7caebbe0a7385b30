using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SecurityServices
{
    /// <summary>
    /// Runs queued callbacks one at a time, in order, on a single dedicated thread. The queue is
    /// bounded by m_iQueueSize, and the pool can be stopped and started again.
    /// </summary>
    public class SingleThreadPool
    {
        private class Data {
            public WaitCallback m_callback;
            public object m_object;
            public Data(WaitCallback callBack, object state)
            {
                m_callback = callBack;
                m_object = state;
            }
        }
        /// <summary>
        /// This is null until Start and again after Stop. Only Start and Stop change it, and both
        /// do so under m_ThreadRunState.
        /// </summary>
        private Thread m_thread;
       
        private Queue<Data> m_queue;
        private int m_iQueueSize;
        /// <summary>
        /// This flag is read and written under the m_queue lock. The worker checks it both before
        /// each item and before waiting, so Stop takes effect between callbacks.
        /// </summary>
        private bool m_bThreadStoping = false;
        private bool m_bThreadRunning = false;
        /// <summary>
        /// This lock is separate from the queue lock, so Start and Stop are serialized without
        /// blocking QueueUserWorkItem. Stop holds it while it joins the worker.
        /// </summary>
        private object m_ThreadRunState = new object();
        static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(typeof(SingleThreadPool));
        /// <summary>
        ///  SingleThreadPool() is the default Constructor. Set to private to prevent
        ///  the default constructor from being used.
        /// </summary>
        private SingleThreadPool() { }
        /// <summary>
        /// SingleThreadPool(int) is a constructor
        /// It initializes the queue size.
        /// </summary>
        /// <param name="iQueueSize">
        ///  The queue size.
        /// </param>
        public SingleThreadPool(int iQueueSize)
        { 
            // The argument is only an initial capacity for the queue. The bound is enforced by
            // m_iQueueSize in QueueUserWorkItem, and a negative size makes the Queue constructor
            // throw.
            m_queue = new Queue<Data>(iQueueSize);
            m_iQueueSize = iQueueSize;
        }
        /// <summary>
        /// This method start the thread if it is not already started.
        /// </summary>
        /// <returns>
        /// Returns true if thread is started. Else false is returned.
        /// </returns>
        public bool Start()
        {
            bool bRetVal = false;
            lock (m_ThreadRunState)
            {
                Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.Start : begin");
                if (true == m_bThreadRunning)
                {
                    bRetVal = false;
                }
                else
                {
                    Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.Start : start the thread");
                    m_thread = new Thread(new ThreadStart(processQueue));
                    lock (m_queue)
                    {
                        // The flag is cleared under the queue lock before the thread starts. This
                        // lets a pool that was stopped earlier run again, because the worker loop
                        // exits as soon as it sees the flag set.
                        m_bThreadStoping = false;
                    }
                    m_thread.Start();
                    m_bThreadRunning = true;
                    bRetVal = true;
                }
                Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.Start : end");
            }
            return bRetVal;
        }

        /// <summary>
        /// This method makes the processQueue() thread function to exit the thread.
        /// No further queued items will be processed. Call this funtion to free
        /// the computer ressources but do not kill the ThreadPool object so you can
        /// reuse it later.
        /// </summary>
        /// <returns>
        /// Returns true if the thread is stopped. Else false is returned.
        /// </returns>
        public bool Stop()
        {
            bool bRetVal = false;
            lock (m_ThreadRunState)
            {
                Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.Stop : start");
                if (false == m_bThreadRunning)
                {
                    bRetVal = false;
                }
                else
                {
                    Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.Stop : stop the thread");
                    lock (m_queue)
                    {
                        // Pending items are discarded, not drained, so work still in the queue
                        // when Stop is called never runs.
                        m_queue.Clear();
                        m_bThreadStoping = true;
                        // Pulse wakes the worker if it is blocked in Monitor.Wait. Without it,
                        // Join below would wait forever on an idle pool.
                        Monitor.Pulse(m_queue);
                    }
                    // Join waits until any callback that is running finishes. If Stop is called
                    // from inside a callback, the thread waits on itself and never returns.
                    m_thread.Join();
                    m_thread = null;
                    m_bThreadRunning = false;
                    bRetVal = true;
                }
                Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.Stop : end");
            }
            return bRetVal;
        }

        /// <summary>
        /// To check whether the thread is running or not. 
        /// </summary>
        /// <returns>
        /// Returns true if the thread is running. Else false is returned.
        /// </returns>
        public bool IsStarted()
        {
            lock (m_ThreadRunState)
            {
                return m_bThreadRunning;
            }
        }

        /// <summary>
        /// Thread function that runs until the pool is stopped.
        /// It process the threadpool queue and everytime the queue is empty,
        /// it waits until something is put into the queue.
        /// </summary>
        public void processQueue()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.processQueue : begin");
            // The worker holds the queue lock for the whole loop and only gives it up while a
            // callback runs or while it waits in Monitor.Wait.
            lock (m_queue)
            {
                while (false == m_bThreadStoping)
                {
                    if (m_Logger.IsDebugEnabled)
                    {
                        Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.processQueue : queue.count = " + m_queue.Count());
                    }
                    while(m_queue.Count()>0 && false == m_bThreadStoping)
                    {
                        Data wc = m_queue.Dequeue();
                        // The lock is released while the callback runs, so producers can keep
                        // enqueuing and a slow callback does not block QueueUserWorkItem.
                        Monitor.Exit(m_queue);
                        try
                        {
                            if (m_Logger.IsDebugEnabled)
                            {
                                Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.processQueue : processing callback (" + wc.m_callback +
                                                    ") with data (" + wc.m_object +
                                                    "). Remaining items in queue: " + m_queue.Count());
                            }
                            wc.m_callback(wc.m_object);
                        }
                        catch (Exception e)
                        {
                            Log4NetHelper.LogHelper.Error(m_Logger, "SingleThreadPool.processQueue : exception thrown : " + e.ToString());
                        }
                        finally
                        {
                            // The lock is taken again in finally so that the loop condition and
                            // the Dequeue always run under the lock, whether the callback threw or
                            // not.
                            Monitor.Enter(m_queue);
                        }
                    }
                    // The flag is checked again before waiting. If Stop set it while a callback
                    // was running, the earlier Pulse has already been missed, and waiting now
                    // would block forever.
                    if (false == m_bThreadStoping)
                    {
                        Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.processQueue : thread about to wait");
                        Monitor.Wait(m_queue);
                        Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.processQueue : thread awakening");
                    }
                }
            }
            Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.processQueue : end");
        }

        /// <summary>
        /// QueueUserWorkItem(WaitCallBack callBack, Object State) is the method used to queue the 
        /// callBack function and its arguments into the thread queue.
        /// </summary>
        /// <param name="callBack">
        /// Call back function reference.
        /// </param>
        /// 
        /// <param name="state">
        /// Call back function parameter.
        /// </param>
        ///
        /// <returns>
        /// True if the arguments are successfully put into the queue. False if the queue is full. 
        /// </returns>
        public bool QueueUserWorkItem(WaitCallback callBack, object state)
        {
            lock (m_queue)
            {
                // When the queue already holds m_iQueueSize items, the call fails and the item is
                // not added. It does not block. A size of zero or less rejects every item.
                if (m_queue.Count() < m_iQueueSize)
                {
                    m_queue.Enqueue(new Data(callBack, state));

                    if (m_Logger.IsDebugEnabled)
                    {
                        int count = m_queue.Count();
                        Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.QueueUserWorkItem : successful : queue.count = " + count +
                         ". Arguments stored : [" + callBack + "," + state + "]");
                    }
                    // Pulse wakes the worker if it is waiting for work. Items can be queued even
                    // before Start, and they run once the thread starts.
                    Monitor.Pulse(m_queue);
                    return true;
                }
                else
                {
                    Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.QueueUserWorkItem : failed : queue full. Arguments not stored : [" + callBack + "," + state + "]");
                    return false;
                }
            }
        }

        /// <summary>
        /// To get the pending queued item count.
        /// </summary>
        /// <returns>
        /// Returns the no. of pending queued items.
        /// </returns>
        public int GetUserWorkItemCount()
        {
            int count = 0;
            lock (m_queue)
            {
                count = m_queue.Count();
            }
            Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.GetUserWorkItemCount : size = " + count);
            return count;
        }


        /// <summary>
        /// This method returns the queue size.
        /// </summary>
        /// <returns>
        /// The size of the queue.
        /// </returns>
        public int GetQueueSize()
        {
            lock (m_queue)
            {
                Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.GetQueueSize : size = " + m_iQueueSize);
                return m_iQueueSize;
            }
        }

        /// <summary>
        /// This method sets the queue size. When the queue size is reduced from the current size, it removes enough no. of elements from the head to reduce the size.
        /// </summary>
        /// <param name="size">
        /// The size of the queue.
        /// </param>
        public void SetQueueSize(int size)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.SetQueueSize : size = " + size);
            lock (m_queue)
            {
                // Growing only raises the limit. Items already in the queue are kept.
                if (size > m_iQueueSize)
                {
                    m_iQueueSize = size;
                }
                if (size < m_iQueueSize)
                {
                    Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.SetQueueSize : m_queue.Count() = " + m_queue.Count());
                    // Shrinking drops the oldest items until Count is no more than size. For
                    // example, with 5 queued and size 2, the three at the front are removed. If
                    // Count is already no more than size, nothing is dropped.
                    for (int i = m_queue.Count() - size; i > 0; i--)
                    {
                        Log4NetHelper.LogHelper.Debug(m_Logger, "SingleThreadPool.SetQueueSize : drop one item");
                        m_queue.Dequeue();
                    }
                    m_iQueueSize = size;
                }
            }
        }
    }
}
