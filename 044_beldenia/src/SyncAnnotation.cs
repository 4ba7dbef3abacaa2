/*
 * Serializable record pairing an annotation name with its float values and a timestamp.
 */
using Mirror;

[System.Serializable]
public struct SyncAnnotation {
    public string annotName;
    public float[] information;
    public float timestamp;
}
