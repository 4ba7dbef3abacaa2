/*
 * Singleton that passes a status text and an integer timer to any subscribers.
 */
using System;

public class RENDABEXNetworkEvents : RENDABEXSingleton<RENDABEXNetworkEvents> 
{
    public event Action<string, int> onNetworkStatusChanged;
    public void NetworkStatusChanged(string text, int timer = 3)
    {
        // With no subscribers, the call does nothing.
        onNetworkStatusChanged?.Invoke(text, timer);
    }
}
