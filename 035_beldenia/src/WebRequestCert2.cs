/*
 * Certificate handler for UnityWebRequest that accepts a server certificate only when
 * X509Certificate2.Verify returns true for it.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;

public class WebRequestCert2 : CertificateHandler
{
    protected override bool ValidateCertificate(byte[] certificateData)
    {
        // Missing or empty data, and any parse or verification exception, return false and reject
        // the request.
        if (certificateData == null || certificateData.Length == 0)
        {
            return false;
        }

        try
        {
            X509Certificate2 certificate = new X509Certificate2(certificateData);
            return certificate.Verify();
        }
        catch (Exception)
        {
            return false;
        }
    }
}
