/*
 * While enabled, subscribes the inherited feedback display to network status change events so each
 * status message is shown on screen.
 */
using RENDABEX;

public class RENDABEXFeedbackAreaManager : RENDABEXFeedbackAreaManagerBase
{
    private void OnEnable()
    {
        RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.onNetworkStatusChanged += ShowRENDABEXFeedback;
    }

    private void OnDisable()
    {
        // Unsubscribes only if the events singleton still exists.
        if (RENDABEXSingleton<RENDABEXNetworkEvents>.Instance != null)
        {
            RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.onNetworkStatusChanged -= ShowRENDABEXFeedback;
        }
    }
}
