// Stand-in for the TriLib model importer's thread helper: runs work on a background thread and
// hands its end (done or failed) to the engine's main thread, as the importer does.
using System;
using System.Threading;
using UnityEngine;

namespace TriLib
{
    public static class ThreadUtils
    {
        public static Thread RunThread(Action action, Action onComplete = null, Action<Exception> onError = null)
        {
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    if (onError != null)
                        EngineLoop.Post(() => onError(e));
                    else
                        Debug.LogException(e);
                    return;
                }
                if (onComplete != null)
                    EngineLoop.Post(onComplete);
            });
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }
    }
}
