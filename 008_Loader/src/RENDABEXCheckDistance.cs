/*
 * Hides a mesh renderer when the main camera is too far from it, with the cutoff scaled by the
 * mesh's size and chosen by quality level. Start uses the renderer on this object or its only
 * child; otherwise it adds a copy of itself to each enabled child renderer and removes itself. The
 * cutoff is set at startup and again when the quality event fires, and Update compares against it
 * each frame.
 */
using RENDABEX.i4MEETING.PlayerEvents;
using UnityEngine;

public class RENDABEXCheckDistance : MonoBehaviour
{
    public float maxDistance = 500;
    /// <summary>
    /// Indexed by quality level; levels past the end fall back to the last entry.
    /// </summary>
    public int[] maxDistances = {250, 500, 1000, 2000, 9999999};
    public float distance;
    public int currentQualitySetting;
    public float size;
    private MeshRenderer meshrenderer;

    private void Start()
    {
        if (GetComponent<MeshRenderer>())
        {
            meshrenderer = GetComponent<MeshRenderer>();
            // Squared length of the bounds diagonal, so larger meshes stay visible from farther
            // away.
            size = meshrenderer.bounds.size.sqrMagnitude;

        }
        else if (GetComponentsInChildren<MeshRenderer>().Length == 1)
        {
            meshrenderer = GetComponentInChildren<MeshRenderer>();
            size = meshrenderer.bounds.size.sqrMagnitude;
        }
        else // if its a parent with children, add script to them and destroy this...
        {
            foreach (MeshRenderer r in GetComponentsInChildren<MeshRenderer>())
            {
                if (r.enabled)
                {
                    r.gameObject.AddComponent<RENDABEXCheckDistance>();
                }
            }

            // Disabled too, so this frame's Update does not run before the deferred destroy.
            enabled = false;
            Destroy(this);
            return;
        }

        // The saved "Quality" preference wins at startup; later changes read the live quality
        // level instead.
        currentQualitySetting = PlayerPrefs.GetInt("Quality", QualitySettings.GetQualityLevel());
        if(maxDistances.Length <= currentQualitySetting)
        {
            currentQualitySetting = (maxDistances.Length-1);
        }
        maxDistance = maxDistances[currentQualitySetting];
        RENDABEXSettingsEvents.OnQualitySettingsChanged += OnQualitySettingsChanged;
    }

    private void OnDestroy()
    {
        // Unsubscribing keeps the static event from calling a destroyed component.
        RENDABEXSettingsEvents.OnQualitySettingsChanged -= OnQualitySettingsChanged;
    }

    public void OnQualitySettingsChanged()
    {
        currentQualitySetting = QualitySettings.GetQualityLevel();
        if(maxDistances.Length <= currentQualitySetting)
        {
            currentQualitySetting = (maxDistances.Length-1);
        }
        maxDistance = maxDistances[currentQualitySetting];
    }

    void Update()
    {

        // Both sides are squared lengths: with size 4 and maxDistance 500 the mesh hides beyond a
        // squared distance of 2000, about 44.7 units.
        distance = (Camera.main.transform.position - meshrenderer.bounds.center).sqrMagnitude;
        if (distance > size * maxDistance)
        {
            meshrenderer.enabled = false;
        }
        else
        {
            meshrenderer.enabled = true;
        }
    }
}
