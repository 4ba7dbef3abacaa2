using UnityEngine;

namespace RENDABEX.i4MEETING.Utility
{
    /// <summary>
    /// One instance of a component per scene: Instance is the component set in Awake, or the one
    /// found in the scene when it is asked for before its Awake ran; it is cleared when that
    /// component is destroyed.
    /// </summary>
    public class RENDABEXSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
