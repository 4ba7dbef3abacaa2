/*
 * Lets the local player ask the server to spawn a networked bullet at a given position and
 * rotation.
 */
using Mirror;
using UnityEngine;

public class RENDABEXBulletSpawner : NetworkBehaviour
{
    [SerializeField]
    private GameObject bullet;

    public void SpawnNewBullet(Vector3 posi, Quaternion rotation)
    {
        // Calls on non-local player objects are ignored, so only the owning client sends the
        // command.
        if (isLocalPlayer)
        {
            CmdSpawnNewBullet(posi, rotation);
        }
    }

    [Command]
    void CmdSpawnNewBullet(Vector3 posi, Quaternion rotation)
    {
        Debug.Log("SpawnNewBullet");
        NetworkServer.Spawn(Instantiate(bullet, posi, rotation));
    }
}
