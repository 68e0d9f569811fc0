using System.Collections.Generic;
using GALVOVEL;
using GALVOVEL.Utils;
using UnityEngine;

namespace MainThreadDispatch
{
    class MainThreadDispatcher : Singleton<MainThreadDispatcher>
    {
        internal Queue<System.Action> PendingCallbacks = new Queue<System.Action>();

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
            if (Galvovel.GetDefaultSingleton().PendingCallbacks.Count > 0)
                Galvovel.GetDefaultSingleton().PendingCallbacks.Dequeue()();
        }
    }
}
