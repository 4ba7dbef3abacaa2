/*
 * Warms up three shader variant collections in turn from a coroutine, spread over several frames
 * after Start, so the first frames are not spent compiling. All three targets must be assigned; a
 * missing one stops the coroutine at its WarmUp call.
 */
using System.Collections;
using UnityEngine;

public class ShaderVariantPreloader : MonoBehaviour {

    [SerializeField]
    private bool warmupOnStart = true;

    [SerializeField]
    private ShaderVariantCollection target01 = null;

    [SerializeField]
    private ShaderVariantCollection target02 = null;
    [SerializeField]
    private ShaderVariantCollection target03 = null;

    void Start() {
        if (warmupOnStart) {
            StartCoroutine(warmupDelayed());
        }
    }

    private IEnumerator warmupDelayed() {
        yield return null;
        yield return null;
        yield return null;
        target01.WarmUp();
        yield return null;
        yield return null;
        target02.WarmUp();
        yield return null;
        yield return null;
        target03.WarmUp();
    }
}
