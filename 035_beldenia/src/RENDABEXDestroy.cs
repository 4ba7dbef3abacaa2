/*
 * Destroys the GameObject passed in, not necessarily the one this component sits on.
 */
using UnityEngine;

public class RENDABEXDestroy : MonoBehaviour
{
    public void DestroyThis(GameObject game)
    {
        Destroy(game);
    }
}
