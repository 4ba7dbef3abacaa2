using UnityEngine;

namespace RENDABEX.i4MEETING.Utility
{
    /// <summary>
    /// State of one program run that outlives scene changes, e.g. whether the new-version dialog
    /// was already shown.
    /// </summary>
    public class RENDABEXInitManager : RENDABEXSingleton<RENDABEXInitManager>
    {
        public bool NewVersionDialogWasShown { get; set; }

        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
        }
    }
}
