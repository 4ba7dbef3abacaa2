/*
 * Static event hub for voice state. Senders raise voice mode, voice level, meeting voice mode,
 * special blend value, megaphone start and stop, a per-connection permission to talk, and a VR
 * push-to-talk press. Raisers pass their int, float or bool arguments straight through without
 * range checks, so subscribers decide what each value means. Most events also have a method that
 * clears all of their listeners.
 */
using System;
namespace RENDABEX.i4MEETING.PlayerEvents
{
	public static class RENDABEXVoiceEvents
	{
		public static event System.Action<int> OnVoiceModeChanged;
		public static void ChangeVoiceMode(int Value)
		{
			// The null-conditional operator reads the event once, so a listener removed between
			// the check and the call cannot cause a null reference. With no listeners the call
			// does nothing.
			RENDABEXVoiceEvents.OnVoiceModeChanged?.Invoke(Value);
		}
		public static void ChangeVoiceModeRemoveAllListeners()
		{
			if (RENDABEXVoiceEvents.OnVoiceModeChanged != null)
			{
				// GetInvocationList copies the delegates into a new array, so each -= below
				// rebuilds the event without affecting the loop. After the last pass the event is
				// null.
				Delegate[] invocationList = RENDABEXVoiceEvents.OnVoiceModeChanged.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					RENDABEXVoiceEvents.OnVoiceModeChanged -= (Action<int>)invocationList[i];
				}
			}
		}
		public static event System.Action<float> OnVoiceLevelChanged;
		public static void VoiceLevelChange(float Value)
		{
			RENDABEXVoiceEvents.OnVoiceLevelChanged?.Invoke(Value);
		}
		public static void VoiceLevelChangeRemoveAllListeners()
		{
			if (RENDABEXVoiceEvents.OnVoiceLevelChanged != null)
			{
				Delegate[] invocationList = RENDABEXVoiceEvents.OnVoiceLevelChanged.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					RENDABEXVoiceEvents.OnVoiceLevelChanged -= (Action<float>)invocationList[i];
				}
			}
		}
		public static event System.Action<int> OnMeetingVoiceModeChanged;
		/// <summary>
		/// This is a separate event from OnVoiceModeChanged, so subscribers to one never receive
		/// the other, even when the int is the same.
		/// </summary>
		public static void MeetingVoiceModeChanged(int Value)
		{
			RENDABEXVoiceEvents.OnMeetingVoiceModeChanged?.Invoke(Value);
		}
		public static void MeetingVoiceModeChangedRemoveAllListeners()
		{
			if (RENDABEXVoiceEvents.OnMeetingVoiceModeChanged != null)
			{
				Delegate[] invocationList = RENDABEXVoiceEvents.OnMeetingVoiceModeChanged.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					RENDABEXVoiceEvents.OnMeetingVoiceModeChanged -= (Action<int>)invocationList[i];
				}
			}
		}
		public static event System.Action<float> OnSpecialBlendVoiceChanged;
		public static void SpecialBlendVoiceChanged(float Value)
		{
			RENDABEXVoiceEvents.OnSpecialBlendVoiceChanged?.Invoke(Value);
		}
		public static void SpecialBlendVoiceChangedRemoveAllListeners()
		{
			if (RENDABEXVoiceEvents.OnSpecialBlendVoiceChanged != null)
			{
				Delegate[] invocationList = RENDABEXVoiceEvents.OnSpecialBlendVoiceChanged.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					RENDABEXVoiceEvents.OnSpecialBlendVoiceChanged -= (Action<float>)invocationList[i];
				}
			}
		}
		public static event System.Action OnMegaphoneStart;
		/// <summary>
		/// Start and stop are independent events and nothing here pairs them, so a stop with no
		/// earlier start still reaches its subscribers.
		/// </summary>
		public static void MegaphoneStart()
		{
			RENDABEXVoiceEvents.OnMegaphoneStart?.Invoke();
		}
		public static void MegaphoneStartRemoveAllListeners()
		{
			if (RENDABEXVoiceEvents.OnMegaphoneStart != null)
			{
				Delegate[] invocationList = RENDABEXVoiceEvents.OnMegaphoneStart.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					RENDABEXVoiceEvents.OnMegaphoneStart -= (Action)invocationList[i];
				}
			}
		}
		public static event System.Action OnMegaphoneStop;
		public static void MegaphoneStop()
		{
			RENDABEXVoiceEvents.OnMegaphoneStop?.Invoke();
		}
		public static void MegaphoneStopRemoveAllListeners()
		{
			if (RENDABEXVoiceEvents.OnMegaphoneStop != null)
			{
				Delegate[] invocationList = RENDABEXVoiceEvents.OnMegaphoneStop.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					RENDABEXVoiceEvents.OnMegaphoneStop -= (Action)invocationList[i];
				}
			}
		}
		public static event System.Action<int, bool> OnPlayerCanTalkChanged;
		public static void PlayerCanTalkChanged(int ConnectionID, bool canTalk)
		{
			// Both values are forwarded unchanged; for example, (3, false) reaches handlers as
			// exactly those arguments, and nothing here filters by connection.
			RENDABEXVoiceEvents.OnPlayerCanTalkChanged?.Invoke(ConnectionID, canTalk);
		}
		public static void PlayerCanTalkChangedRemoveAllListeners()
		{
			if (RENDABEXVoiceEvents.OnPlayerCanTalkChanged != null)
			{
				Delegate[] invocationList = RENDABEXVoiceEvents.OnPlayerCanTalkChanged.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					RENDABEXVoiceEvents.OnPlayerCanTalkChanged -= (Action<int, bool>)invocationList[i];
				}
			}
		}
		public static event System.Action OnPlayerPushToTalkInVR;
		public static void PlayerPushToTalkInVR()
		{
			// Handlers run synchronously on the raising thread before this call returns.
			RENDABEXVoiceEvents.OnPlayerPushToTalkInVR?.Invoke();
		}
	}
}
