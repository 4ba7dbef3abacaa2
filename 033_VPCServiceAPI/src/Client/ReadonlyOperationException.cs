/*
 * Declares a serializable exception type with no members of its own, passing any message and inner
 * exception straight to System.Exception.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using RestSharp;
using Newtonsoft.Json;

namespace VPC_Service_API.Client
{  
    [System.Serializable]
    public class ReadonlyOperationException : System.Exception
    {
        public ReadonlyOperationException() { }
        public ReadonlyOperationException(string message) : base(message) { }
        public ReadonlyOperationException(string message, System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// Deserialization constructor; the base class restores the message and inner exception,
        /// and there are no fields of its own to restore.
        /// </summary>
        protected ReadonlyOperationException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }    
}
