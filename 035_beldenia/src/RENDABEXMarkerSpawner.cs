/*
 * A client sends a command so that the server instantiates a marker prefab and spawns it on the
 * network.
 */
using Mirror;
using UnityEngine;

public class RENDABEXMarkerSpawner : NetworkBehaviour
{
    [SerializeField]
    private GameObject marker;

    private GameObject _game;

    public void SpawnNewMarker(Vector3 posi, Quaternion rotation)
    {
        // Unlike the bullet spawner, this method has no local-player check.
        CmdSpawnNewMarker(posi, rotation);
    }

    [Command]
    void CmdSpawnNewMarker(Vector3 posi, Quaternion rotation)
    {
        // _game holds only the most recently spawned marker.
        _game = Instantiate(marker, posi, rotation);
        NetworkServer.Spawn(_game);
    }
}
