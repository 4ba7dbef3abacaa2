/*
 * Keeps the WebSocket transport's SSL flags and the meeting info client's secure mode in step:
 * Start applies startValue, and setSecure reapplies any later value through the same path.
 */
using Mirror.SimpleWeb;
using UnityEngine;

public class RENDABEXWebSocketSecureChooser : MonoBehaviour
{
    [SerializeField] private SimpleWebTransport websocketTransport;
    /// <summary>
    /// Defaults to true, so secure mode is applied at Start unless this is set false beforehand.
    /// </summary>
    public bool startValue { get; set; } = true;

    [SerializeField] private RENDABEX.i4MEETING.MeetingInfo.PrireToInfoClient meetingInfoClient;

    private void Start()
    {
        setSSL(startValue);
    }
    private void setSSL(bool value)
    {
        startValue = value;

        // Both serialized references must be assigned, or setSSL throws a null reference.
        websocketTransport.sslEnabled = startValue;
        websocketTransport.clientUseWss = startValue;

        if( value )
            meetingInfoClient.EnableSecure();
        else
            meetingInfoClient.DisableSecure();
    }
    public void setSecure(bool value)
    {
        setSSL(value);
    }
}
