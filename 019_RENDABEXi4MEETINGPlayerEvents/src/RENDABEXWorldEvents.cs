/*
 * Static event hub for world display toggles, where callers pass a bool to switch the ground or
 * the minimap and subscribers receive it directly. The hub stores no current state, so a listener
 * added later is not told the last value sent.
 */
using System;
using UnityEngine;
namespace RENDABEX.i4MEETING.PlayerEvents
{
	public static class RENDABEXWorldEvents
	{
		public static event Action<bool> onSetGroundState;
		public static void SetGroundState(bool state)
		{
			RENDABEXWorldEvents.onSetGroundState?.Invoke(state);
		}
		public static void SetGroundStateRemoveAllListeners()
		{
			if (RENDABEXWorldEvents.onSetGroundState != null)
			{
				// The list is copied first and then each entry is unsubscribed, which leaves the
				// event null.
				Delegate[] invocationList = RENDABEXWorldEvents.onSetGroundState.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					RENDABEXWorldEvents.onSetGroundState -= (Action<bool>)invocationList[i];
				}
			}
		}
		public static event Action<bool> onSetMiniMapState;
		public static void SetMiniMapState(bool state)
		{
			RENDABEXWorldEvents.onSetMiniMapState?.Invoke(state);
		}
		public static void SetMiniMapStateRemoveAllListeners()
		{
			if (RENDABEXWorldEvents.onSetMiniMapState != null)
			{
				Delegate[] invocationList = RENDABEXWorldEvents.onSetMiniMapState.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					RENDABEXWorldEvents.onSetMiniMapState -= (Action<bool>)invocationList[i];
				}
			}
		}
	}
}
