/*
 * Static events for marking a GameObject as highlighted, one variant with a hit position, plus a
 * parameterless request for the marked list. There are no RemoveAllListeners methods here, so
 * handlers are removed one by one with -=.
 */
using RENDABEX.i4MEETING.Network.Messages;
using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerEvents
{
    public static class RENDABEXHighligthStructsEvents
    {
        public static event Action<GameObject, bool, bool> OnHighligthManager_Mark;
        public static void HighligthManager_Mark(GameObject game, bool markOrNot, bool local) { OnHighligthManager_Mark?.Invoke(game, markOrNot, local); }

        public static event Action<GameObject, Vector3, bool, bool> OnHighligthInfoManager_Mark;
        public static void HighligthInfoManager_Mark(GameObject game, Vector3 hitposi, bool markOrNot, bool local) { OnHighligthInfoManager_Mark?.Invoke(game, hitposi, markOrNot, local); }

        public static event Action OnGetMarkedList;
        public static void GetMarkedList() { OnGetMarkedList?.Invoke(); }
    }
}
