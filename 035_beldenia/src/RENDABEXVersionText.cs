/*
 * Writes the client, service and server versions into a TMP text each time it is enabled. The last
 * two come from the VersionManager on the object tagged "VersionManager". Each stays "---" when
 * that object or component is missing or the lookup throws.
 */
using UnityEngine;
using TMPro;

public class RENDABEXVersionText : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _version;

    string versionServerVersion;
    string versionMirrorServerVersion;

    private void OnEnable()
    {
        versionServerVersion = "---";
        versionMirrorServerVersion = "---";

        try
        {
            GameObject versionManager = GameObject.FindGameObjectWithTag("VersionManager");
            
            if(versionManager != null)
            {
                VersionManager tempVM = versionManager.GetComponent<VersionManager>();

                if(tempVM != null)
                {
                    versionMirrorServerVersion = tempVM.MirrorServerVersion;
                    versionServerVersion = tempVM.VPCServiceVersion;
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log("Could not get MirrorServer Version : " + ex.Message);
        }

        updateVersionText(versionServerVersion, versionMirrorServerVersion);
    }

    public void updateVersionText(string _serviceVersion, string _mirrorServerVersion)
    {
        string textSchema = "Client version: {0} - Service version: {1} - Server version: {2}";
        string clientVersion = Application.version;
        // Every 'v' becomes a space and the ends are trimmed, so "v1.2.3" turns into "1.2.3" while
        // a 'v' inside the string turns into a space. The server version is passed through
        // unchanged.
        string serviceVersion = _serviceVersion.Replace('v', ' ').Trim();
        string mirrorServerVersion = _mirrorServerVersion;

        _version.text = string.Format(textSchema, clientVersion, serviceVersion, mirrorServerVersion);
    }
}
