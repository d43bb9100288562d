using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IxsaBex
{
    // Base of the share server's requests: the server's address and a POST that answers through callbacks.
    public abstract class RequestBase : MonoBehaviour
    {
        // The share server's base address, ending with '/'; the environment variable IXSABEX_URL_PREFIX overrides the local default.
        public static string URL_Prefix
        {
            get
            {
                string prefix = Environment.GetEnvironmentVariable("IXSABEX_URL_PREFIX");
                if (string.IsNullOrEmpty(prefix))
                {
                    prefix = "http://127.0.0.1:8080/";
                }
                return prefix.EndsWith("/") ? prefix : prefix + "/";
            }
        }

        protected void Post(string path, byte[] body, string contentType, Action<string> done, Action<string> error)
        {
            StartCoroutine(PostRoutine(URL_Prefix + path, body, contentType, done, error));
        }

        IEnumerator PostRoutine(string url, byte[] body, string contentType, Action<string> done, Action<string> error)
        {
            var headers = new Dictionary<string, string> { { "Content-Type", contentType } };
            using (WWW www = new WWW(url, body, headers))
            {
                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    done(www.text);
                }
                else
                {
                    error(www.error);
                }
            }
        }
    }
}
