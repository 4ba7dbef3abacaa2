/*
 * A networked bullet that flies forward, gets a random color chosen by the server and synced to
 * clients, and expires after ten seconds.
 */
using Mirror;
using UnityEngine;

public class  RENDABEXBulletSpwan : NetworkBehaviour
{
    [SyncVar(hook = nameof(OnbulletColor))]
    Color bulletColor;
    Color NetworkbulletColor { get => bulletColor; set => bulletColor = value; }

    private void OnbulletColor(Color oldValue, Color newValue)
    {
        NetworkbulletColor = newValue;
        GetComponent<Renderer>().material.color = newValue;
    }

    void Start()
    {
        // Each instance sets its own velocity: 20 units per second along its forward axis.
        GetComponent<Rigidbody>().velocity = transform.forward * 20;

        if (isServer)
        {
            // Only the server picks the color; the hook applies it to this object's material on
            // clients.
            NetworkbulletColor = Random.ColorHSV();
        }

        Destroy(gameObject, 10);
    }

    void Update()
    {
   
    }
}
