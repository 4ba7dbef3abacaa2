using System.Collections.Generic;
using Mirror;

/// <summary>
/// The list can be null in a default-constructed value, so check it before iterating.
/// </summary>
[System.Serializable]
public struct AnnotMultiReference {
    /// <summary>
    /// Current Array
    /// </summary>
    public List<AnnotReference> annotRefereces;
}
