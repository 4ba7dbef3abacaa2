/*
 * Unity web request certificate handler that accepts a certificate only if its bytes parse and
 * pass X509 chain verification.
 */
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;

public class WebRequestCert : CertificateHandler
{
    protected override bool ValidateCertificate(byte[] certificateData)
    {
        // Missing or empty data is rejected before parsing.
        if (certificateData == null || certificateData.Length == 0)
        {
            return false;
        }

        try
        {
            using (var certificate = new X509Certificate2(certificateData))
            {
                return certificate.Verify();
            }
        }
        catch
        {
            // Any parse or verification exception counts as rejection.
            return false;
        }
    }
}
