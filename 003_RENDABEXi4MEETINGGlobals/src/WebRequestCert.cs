/*
 * Accepts a web request's server certificate when its hash equals one fixed value; any other
 * certificate is left to the base handler's check.
 */
using UnityEngine.Networking;
using System.Security.Cryptography.X509Certificates;

namespace RENDABEX.i4MEETING.Globals
{
    // Used for applying a web cert
    public class WebRequestCert : CertificateHandler
    {
        protected override bool ValidateCertificate(byte[] certificateData)
        {
            X509Certificate2 _certificate = new X509Certificate2(certificateData);
            // The hash comes back as upper-case hex, so the comparison below is exact and
            // case-sensitive.
            string pk = _certificate.GetCertHashString();
            if (pk == "043FDCDEE30F10CA67925023A32E2BD6A4706114")
            {
                return true;
            }
            else
            {
                return base.ValidateCertificate(certificateData);
            }
        }
    }
}
