/*
 * Runs an async delegate to completion on the calling thread. It installs a private
 * SynchronizationContext that queues posted continuations and pumps them in a loop until the
 * delegate finishes. Both RunSync overloads follow the same order: swap in the context, post the
 * delegate, pump, then restore the previous context. Continuations are run by the pumping thread
 * instead of blocking on the task. A fault in the delegate comes out of the loop as an
 * AggregateException.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ralmelio.services.service.Infra
{
    public static class AsyncHelpers
    {
        /// <summary>
        /// Execute's an async Task method which has a void return value synchronously
        /// USAGE: AsyncHelpers.RunSync(() => AsyncMethod());
        /// </summary>
        /// <param name="task">Task method to execute</param>
        public static void RunSync(Func<Task> task)
        {
            // The previous context is kept for restoring afterwards; if the delegate throws,
            // BeginMessageLoop throws and the restore line is not reached.
            var oldContext = SynchronizationContext.Current;
            var synch = new ExclusiveSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(synch);
            // The async lambda is an async void callback: its first part runs when the loop
            // dequeues it, and each await resumes by posting back to synch.
            synch.Post(async _ =>
            {
                try
                {
                    await task();
                }
                catch (Exception e)
                {
                    synch.InnerException = e;
                    throw;
                }
                finally
                {
                    // EndMessageLoop runs in finally, so the loop stops whether the task succeeds
                    // or faults. The stop is queued behind any items already waiting.
                    synch.EndMessageLoop();
                }
            }, null);
            synch.BeginMessageLoop();

            SynchronizationContext.SetSynchronizationContext(oldContext);
        }

        /// <summary>
        /// Execute's an async Task<T> method which has a T return type synchronously
        /// USAGE: T result = AsyncHelpers.RunSync<T>(() => AsyncMethod<T>());
        /// </summary>
        /// <typeparam name="T">Return Type</typeparam>
        /// <param name="task">Task<T> method to execute</param>
        public static T RunSync<T>(Func<Task<T>> task)
        {
            var oldContext = SynchronizationContext.Current;
            var synch = new ExclusiveSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(synch);
            // ret is captured by the lambda and set when the awaited task completes, which happens
            // before the finally queues the stop, so it is filled when read after the loop.
            T ret = default(T);
            synch.Post(async _ =>
            {
                try
                {
                    ret = await task();
                }
                catch (Exception e)
                {
                    synch.InnerException = e;
                    throw;
                }
                finally
                {
                    synch.EndMessageLoop();
                }
            }, null);
            synch.BeginMessageLoop();
            SynchronizationContext.SetSynchronizationContext(oldContext);
            return ret;
        }

        /// <summary>
        /// A single-consumer queue: Post may be called from any thread under the lock, while only
        /// the thread inside BeginMessageLoop dequeues and runs items.
        /// </summary>
        private class ExclusiveSynchronizationContext : SynchronizationContext
        {
            private readonly AutoResetEvent workItemsWaiting = new AutoResetEvent(false);
            private readonly Queue<Tuple<SendOrPostCallback, object>> items = new Queue<Tuple<SendOrPostCallback, object>>();
            private bool done;

            public Exception InnerException { get; set; }

            /// <summary>
            /// Send would have to block until the item ran on the pumping thread, which may be the
            /// caller itself, so it is refused.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state)
            {
                throw new NotSupportedException("We cannot send to our same thread");
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (items)
                {
                    items.Enqueue(Tuple.Create(d, state));
                }
                // One Set releases one WaitOne. The loop empties the queue before it waits again,
                // so several Posts that arrive together are all handled.
                workItemsWaiting.Set();
            }

            public void EndMessageLoop()
            {
                // done is set by a queued callback on the loop thread instead of directly, so
                // items posted earlier still run first.
                Post(_ => done = true, null);
            }

            public void BeginMessageLoop()
            {
                while (!done)
                {
                    Tuple<SendOrPostCallback, object> task = null;
                    lock (items)
                    {
                        if (items.Count > 0)
                        {
                            task = items.Dequeue();
                        }
                    }
                    if (task != null)
                    {
                        task.Item1(task.Item2);
                        // The check follows each dequeued item, so a fault recorded in the
                        // delegate's catch is raised as soon as that callback returns, before the
                        // queued stop item runs.
                        if (InnerException != null) // the method threw an exeption
                        {
                            throw new AggregateException("AsyncHelpers.Run method threw an exception." + InnerException.Message + " - " + InnerException.StackTrace, InnerException);
                        }
                    }
                    else
                    {
                        // Waits only when the queue is empty. A Set that arrived while an item was
                        // running leaves the event signaled, so that wake-up is not lost.
                        workItemsWaiting.WaitOne();
                    }
                }
            }

            /// <summary>
            /// Returning the same instance instead of a copy keeps any code that copies the context
            /// posting into this one queue.
            /// </summary>
            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
