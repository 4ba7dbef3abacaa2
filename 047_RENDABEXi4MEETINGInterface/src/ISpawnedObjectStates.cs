using UnityEngine;

namespace RENDABEX.i4MEETING.Interface
{
    /// <summary>
    /// The marking state of a loaded model's parts: highlighted parts and their original look.
    /// </summary>
    public interface ISpawnedObjectStates
    {
        void ResetAll();

        void SetState(bool marked, GameObject part);

        void SetColorToOriginRecursive(GameObject part);

        void SetColorToHighlight(GameObject part);
    }
}
