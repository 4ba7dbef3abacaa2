using Mirror;

namespace RENDABEX.i4MEETING.Network.Utility
{
    /// <summary>
    /// One networked instance of a component: Instance is the one set in Awake, or the one found
    /// in the scene when it is asked for first; it is cleared when that component is destroyed.
    /// </summary>
    public class RENDABEXNetworkSingelton<T> : NetworkBehaviour where T : NetworkBehaviour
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
