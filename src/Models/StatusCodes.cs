/*
 * Event types and shell status codes. NotInitialized is logged as 0.
 */
namespace ValnoLia.Shell.Models
{
    public enum EventTypeCode
    {
        Started,
        HealthCheck
    }

    public enum ShellEventStatusCode
    {
        NotInitialized
    }
}
