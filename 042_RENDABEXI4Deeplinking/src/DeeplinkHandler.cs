using System;
using UnityEngine;

namespace RENDABEX.I4.Deeplinking {

    public class DeeplinkHandler : MonoBehaviour {

        public static event Action onDeeplink;

        private static string _url;

        /// <summary>
        /// Stores the link before raising onDeeplink, so a handler sees this url once it reads the
        /// stored value; the event carries no argument.
        /// </summary>
        public void Deeplink(string url) {
            DeeplinkHandler._url = url;
            
            // The null check skips raising when no handler is subscribed.
            if(onDeeplink != null)
                onDeeplink.Invoke();
        }

        private void Start() {
            var args = Environment.GetCommandLineArgs();
            if (args.Length == 3 && args[1] == "--url") {
            }
        }

        /// <summary>
        /// Attempts to read the url from the arguments as a string.
        /// </summary>
        /// <returns>The URL string sent in from the OS.</returns>
        public static string ReadUriStringFromDeepLink() {
            var args = Environment.GetCommandLineArgs();
            // A link handed in at run time through Deeplink comes before the command line.
            if (!String.IsNullOrEmpty(_url)) {
                return _url;
            }
            
            // Element 0 is the program path, so only the exact form "<program> --url <link>"
            // counts; any other argument count yields null.
            if (args.Length == 3 && args[1] == "--url") {
                return args[2];
            }

            return null;
        }

        /// <summary>
        /// Attempts to parse the URL from the arguments as a URI.
        /// </summary>
        /// <returns>The URI from the OS if it is a valid URI, or null.</returns>
        public static Uri ReadUriFromDeepLink() {
            var args = Environment.GetCommandLineArgs();
            
            String uriStr = _url;
            if (String.IsNullOrEmpty(uriStr) && args.Length == 3 && args[1] == "--url") {
                uriStr = args[2];
            }
            
            // Relative or malformed links are rejected, giving null instead of throwing.
            if (!String.IsNullOrEmpty(uriStr) && Uri.TryCreate(uriStr, UriKind.Absolute, out var uri)) {
                return uri;
            }

            return null;
        }

    }
}
