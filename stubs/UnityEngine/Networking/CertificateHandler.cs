// Stand-in for the game engine's CertificateHandler: a web request that has one asks it, instead
// of the system, whether a server's certificate is accepted; the default accepts none.
using System;

namespace UnityEngine.Networking
{
    public class CertificateHandler : IDisposable
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;

        /// <summary>Called by the web request stand-in with the server's certificate.</summary>
        internal bool Validate(byte[] certificateData) => ValidateCertificate(certificateData);

        public void Dispose() { }
    }
}
