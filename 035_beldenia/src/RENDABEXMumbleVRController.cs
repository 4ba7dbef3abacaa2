/*
 * Push-to-talk for voice chat: pressing the configured touchpad action starts sending microphone
 * audio and releasing it stops. Both happen only once the client has finished connecting and the
 * microphone is in push-to-talk mode, and events from either hand are accepted.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

public class RENDABEXMumbleVRController : InputSystemGlobalHandlerListener,IMixedRealityInputHandler
{
    [Header("Action")]
    [SerializeField]
    private MixedRealityInputAction touchPadAction = MixedRealityInputAction.None;



    private Mumble.MumbleMicrophone _mumbleMic;


    protected override void Start()
    {

        base.Start();

        _mumbleMic = GetComponent<Mumble.MumbleMicrophone>();

    }


    public void OnInputDown(InputEventData eventData)
    {
        // Fetched again here in case input arrives before Start has assigned it.
        if (_mumbleMic == null)
        {
            _mumbleMic = GetComponent<Mumble.MumbleMicrophone>();
        }

        // Presses before connection setup finishes are dropped.
        if (_mumbleMic._mumbleClient == null || !_mumbleMic._mumbleClient.ConnectionSetupFinished)
        {
            return;
        }

        if (_mumbleMic.VoiceSendingType == Mumble.MumbleMicrophone.MicType.PushToTalk)
        {
            if (eventData.MixedRealityInputAction == touchPadAction)
            {
                // Sending uses the client's encoder sample rate.
                _mumbleMic.StartSendingAudio(_mumbleMic._mumbleClient.EncoderSampleRate);
            }
        }

    }

    public void OnInputUp(InputEventData eventData)
    {
        if (_mumbleMic == null)
        {
            _mumbleMic = GetComponent<Mumble.MumbleMicrophone>();
        }

        if (_mumbleMic._mumbleClient == null || !_mumbleMic._mumbleClient.ConnectionSetupFinished)
        {
            return;
        }

        if (_mumbleMic.VoiceSendingType == Mumble.MumbleMicrophone.MicType.PushToTalk)
        {
            if (eventData.MixedRealityInputAction == touchPadAction)
            {
                _mumbleMic.StopSendingAudio();
            }
        }
    }

    /// <summary>
    /// Only digital down/up events are used, so only the plain input handler is registered.
    /// </summary>
    protected override void RegisterHandlers()
    {
        CoreServices.InputSystem?.RegisterHandler<IMixedRealityInputHandler>(this);

    }

    protected override void UnregisterHandlers()
    {
        CoreServices.InputSystem?.UnregisterHandler<IMixedRealityInputHandler>(this);
    }


}
