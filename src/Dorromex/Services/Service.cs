using System.Collections;
using UnityEngine;

namespace Dorromex.Services
{
    /// <summary>
    /// Sends ServiceRequests as form posts and reports each one back through its events.
    /// </summary>
    public class Service : MonoBehaviour
    {
        public bool debug;

        public void Call(ServiceRequest request)
        {
            StartCoroutine(Send(request));
        }

        IEnumerator Send(ServiceRequest request)
        {
            WWWForm form = request.data ?? new WWWForm();
            string url = request.url;

            if (request.routingMethod == RoutingMethod.URL)
            {
                url += "?method=" + request.endPoint;
            }
            else
            {
                form.AddField("method", request.endPoint);
            }

            if (request.debug)
            {
                ServiceLog("Service Call", url + " : " + request.endPoint, Color.white);
            }

            WWW www = new WWW(url, form);
            yield return www;

            request.www = www;

            if (string.IsNullOrEmpty(www.error))
            {
                request.complete.Invoke(request);
            }
            else
            {
                ServiceLog("Service Error", request.endPoint + " : " + www.error, Color.red);
                request.error.Invoke(request);
            }
        }

        /// <summary>
        /// Logs when debug is on. The colour is for a coloured console; this log is plain text.
        /// </summary>
        public void ServiceLog(string title, string message, Color color)
        {
            if (debug)
            {
                Debug.Log(title + ": " + message);
            }
        }
    }
}
