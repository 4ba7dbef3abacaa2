/*
 * Stretches a thin tube mesh between two points. SetPositions puts the object at the first point,
 * enables its renderer and faces the second point. UpdateLaserLength sets the z scale from the
 * distance between the points. The material property looks up the MeshRenderer lazily.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TubeRenderer : MonoBehaviour
{
    private Vector3[] _positions;
    private Vector3[] _vertices;
    private Mesh _mesh;
    private MeshFilter _meshFilter;
    private MeshRenderer _meshRenderer;
    public GameObject currentPfeil;


    public Material material
    {
        get
        {
            if (_meshRenderer == null) _meshRenderer = GetComponent<MeshRenderer>();
            // Renderer.material returns this renderer's own material instance, so edits through it
            // do not change the shared asset.
            return _meshRenderer.material;
        }
        set
        {
            if (_meshRenderer == null) _meshRenderer = GetComponent<MeshRenderer>();
            _meshRenderer.material = value;
        }
    }

    /// <summary>
    /// positions needs at least two entries. The array is kept and is changed in place by
    /// UpdateLaserLength.
    /// </summary>
    public void SetPositions(Vector3[] positions)
    {
        _positions = positions;
        transform.position = positions[0];
        UpdateLaserLength(positions);
        GetComponent<Renderer>().enabled = true;
        transform.LookAt(positions[1]);
    }

    public void UpdateLaserLength(Vector3[] positions)
    {
        // Writes the current position back into the caller's array, so a moved object measures
        // from where it now is.
        positions[0] =  transform.position;
        transform.LookAt(positions[1]);
        // Width stays at 0.004, and length is the distance divided by 44.51, e.g. 4.451 gives a z
        // scale of 0.1.
        Vector3 temp = new Vector3(0.004f, 0.004f, Vector3.Distance(positions[0], positions[1])/44.51f);
        transform.localScale = temp;
    }

    public void DeleteCurrentLaser()
    {
        Destroy(currentPfeil);
    }
}
