/*
 * Option sets for how a service request is routed, sent and tracked.
 */
namespace Dorromex.Services
{
    public enum RoutingMethod
    {
        URL,
        VAR
    }

    public enum RequestMethod
    {
        Post,
        Get
    }

    public enum ServiceStatus
    {
        Requesting,
        Complete,
        Error
    }
}
