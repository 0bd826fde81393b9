using System;
using UnityEngine;
using UnityEngine.Events;

namespace Dorromex.Services
{
    [Serializable]
    public class ServiceRequestEvent : UnityEvent<ServiceRequest> {}

    /// <summary>
    /// One call to the server: where it goes, what it sends and, once answered, the reply in www.
    /// complete fires for any reply, error for a transport failure.
    /// </summary>
    public class ServiceRequest
    {
        public string url;
        public string endPoint;
        public RequestMethod requestMethod;
        /// <summary>
        /// VAR sends endPoint as the form field "method"; URL puts "?method=endPoint" on the url.
        /// </summary>
        public RoutingMethod routingMethod = RoutingMethod.VAR;
        public WWWForm data;
        public bool debug;
        public string errorCode;
        public WWW www;

        public ServiceRequestEvent complete = new ServiceRequestEvent();
        public ServiceRequestEvent error = new ServiceRequestEvent();
    }
}
