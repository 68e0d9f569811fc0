/*
 * Routes callbacks into a shared concurrent queue when Galvovel.settings.Config.isDispatcherActive
 * is true, and otherwise runs them at once on the calling thread. DispatchPump drains that queue
 * from Unity's Update, so queued callbacks run on the main thread.
 */
using System.Collections.Concurrent;
using GALVOVEL;
using GALVOVEL.Utils;
using UnityEngine;

namespace MainThreadDispatch
{
    class MainThreadDispatcher : Singleton<MainThreadDispatcher>
    {
        internal ConcurrentQueue<System.Action> PendingCallbacks = new ConcurrentQueue<System.Action>();

        internal void Post(System.Action a)
        {
            if (Galvovel.settings.Config.isDispatcherActive)
            {
                PendingCallbacks.Enqueue(a);
            }
            else
            {
                try
                {
                    a();
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogError("GALVOVEL Callback Exception occured. Check your callback logic using try catch : " + e.Message + e.StackTrace);
                    throw e;
                }
            }
        }
    }
}

namespace DispatchRunner
{
    class DispatchPump : MonoBehaviour
    {
        void Update()
        {
            // Only one callback is taken per frame, so ten queued callbacks take ten frames to
            // run, and an exception from a callback is not caught here.
            if (Galvovel.GetMainThreadDispatcher().PendingCallbacks.TryDequeue(out var callback))
                callback();
        }
    }
}
