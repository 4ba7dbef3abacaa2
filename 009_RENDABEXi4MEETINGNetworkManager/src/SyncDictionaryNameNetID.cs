/*
 * Serializable Mirror SyncDictionary type that maps uint keys to string values.
 */
using Mirror;
namespace RENDABEX.i4MEETING.Network.Manager {

    [System.Serializable]
    public class SyncDictionaryNameNetID : SyncDictionary<uint, string> {
    }
}
