/*
 * Runs actions on the Unity main thread during Update, wherever they were queued from. QueueEvent
 * adds to a pending queue under a lock. Each Update moves all pending actions into a second queue
 * under the same lock, then runs them outside it. Actions queued while others run wait until the
 * next frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventProcessor : MonoBehaviour
{
    public static EventProcessor Instance { get; private set; }
    private readonly object _queueLock = new object();

    private readonly Queue<System.Action> _queuedEvents = new Queue<System.Action>();
    private readonly Queue<System.Action> _executingEvents = new Queue<System.Action>();

    private void Awake()
    {
        if (Instance != null)
        {
            Debug.LogError("Destroying EventProcessor!");
            // The earlier component itself is destroyed, not its GameObject, and the newest Awake
            // always takes the static slot.
            Destroy(Instance);
        }

        Instance = this;
    }

    public void QueueEvent(System.Action action)
    {
        lock (_queueLock)
        {
            _queuedEvents.Enqueue(action);
        }
    }

    private void MoveQueuedEventsToExecuting()
    {
        lock (_queueLock)
        {
            while (_queuedEvents.Count > 0)
            {
                var action = _queuedEvents.Dequeue();
                _executingEvents.Enqueue(action);
            }
        }
    }

    private void Update()
    {
        MoveQueuedEventsToExecuting();

        while (_executingEvents.Count > 0)
        {
            var action = _executingEvents.Dequeue();
            action();
        }
    }
}
