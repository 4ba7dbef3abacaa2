/*
 * On enable, reads the service and server versions from the VersionManager singleton. Each falls
 * back to "---" when there is no instance or reading throws. The line written to the label also
 * includes Application.version.
 */
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Network.Utility;
using TMPro;
using UnityEngine;

namespace RENDABEX.i4MEETING.Optionsmenu
{
	public class RENDABEXVersionText : MonoBehaviour
	{
		[SerializeField]
		private TMP_Text _version;

    private void OnEnable()
    {
			string mirrorServerVersion = "---";
			string serviceVersion = "---";

			try
			{
        if (RENDABEXNetworkSingelton<VersionManager>.Instance != null)
        {
			    mirrorServerVersion = RENDABEXNetworkSingelton<VersionManager>.Instance.MirrorServerVersion;
			    serviceVersion = RENDABEXNetworkSingelton<VersionManager>.Instance.VPCServiceVersion;
        }
			}
			catch (System.Exception ex)
			{
				Debug.LogError("Could not get MirrorServer Version : " + ex.Message);
			}

			// Note the argument order: service version first, then server version.
			updateVersionText(serviceVersion,mirrorServerVersion);
		}

    public void updateVersionText(string _serviceVersion, string _mirrorServerVersion)
		{
			const string version = @"Client version: {0} - Service version: {1} - Server version: {2}";
			string client = Application.version;
			// Every 'v' is replaced by a space and the ends are trimmed, so a leading 'v' vanishes
			// while a 'v' inside the string becomes a space.
			string service = _serviceVersion.Replace('v',' ').Trim();
			string mirror = _mirrorServerVersion;
			_version.text = string.Format(version,client,service,mirror);
		}
	}
}
