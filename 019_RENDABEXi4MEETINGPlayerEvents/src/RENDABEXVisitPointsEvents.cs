/*
 * Static event hub for visit points, where any code can announce that the visit-point list changed
 * or request a teleport with a position and rotation. Subscribers get these notices without
 * holding a reference to the sender. Each event has a raiser and a method that unsubscribes every
 * listener.
 */
using System;
using UnityEngine;
namespace RENDABEX.i4MEETING.PlayerEvents
{
	public static class RENDABEXVisitPointsEvents
	{
		public static event System.Action OnVisitPointListChanged;
		public static void VisitPointListChanged()
		{
			// With no subscribers this does nothing, and if a handler throws, the handlers after
			// it are not called.
			RENDABEXVisitPointsEvents.OnVisitPointListChanged?.Invoke();
		}
		public static void VisitPointListChangedRemoveAllListeners()
		{
			if (RENDABEXVisitPointsEvents.OnVisitPointListChanged != null)
			{
				// The invocation list is a copy, so removing entries cannot disturb this loop. A
				// handler subscribed twice appears twice and both copies are removed.
				Delegate[] invocationList = RENDABEXVisitPointsEvents.OnVisitPointListChanged.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					RENDABEXVisitPointsEvents.OnVisitPointListChanged -= (Action)invocationList[i];
				}
			}
		}
		public static event System.Action<Vector3, Vector3> OnTeleportToVisitPoint;
		public static void TeleportToVisitPoint(Vector3 Position, Vector3 Rotation)
		{
			RENDABEXVisitPointsEvents.OnTeleportToVisitPoint?.Invoke(Position, Rotation);
		}
		public static void TeleportToVisitPointRemoveAllListeners()
		{
			if (RENDABEXVisitPointsEvents.OnTeleportToVisitPoint != null)
			{
				Delegate[] invocationList = RENDABEXVisitPointsEvents.OnTeleportToVisitPoint.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					RENDABEXVisitPointsEvents.OnTeleportToVisitPoint -= (Action<Vector3, Vector3>)invocationList[i];
				}
			}
		}
	}
}
