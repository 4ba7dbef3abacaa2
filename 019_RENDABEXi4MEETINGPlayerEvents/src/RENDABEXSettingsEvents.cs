/*
 * Relays a quality-settings notification through a public delegate field, which outside code can
 * also invoke or reassign.
 */
using RENDABEX.i4MEETING.Network.Messages;
using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerEvents
{
    public static class RENDABEXSettingsEvents
    {
        public static Action OnQualitySettingsChanged;
        public static void QualitySettingsChanged() { OnQualitySettingsChanged?.Invoke(); }
    }
}
