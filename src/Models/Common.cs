/*
 * Defines the base event model and the subclasses that LoggerEvent formats. Each subclass
 * constructor only replaces the default Component label, and some subclasses add fields that fill
 * their own extra placeholders in the log template.
 */
namespace ValnoLia.Shell.Models
{
    public class ApplicationEventModel : CommonEventModel
    {
        public ApplicationEventModel()
        {
            Component = "Application";
        }
    }

    public class NetworkEventModel : CommonEventModel
    {
        public NetworkEventModel()
        {
            Component = "Network";
        }
    }

    public class B2BShellEventModel : CommonEventModel
    {
        public B2BShellEventModel()
        {
            Component = "B2BShell";
        }

        /// <summary>
        /// LoggerEvent fills the {Configuration} placeholder from all stored values, not from this
        /// property.
        /// </summary>
        public string Configuration { get; set; }
    }

    public class CashAcceptorEventModel : CommonEventModel
    {
        public CashAcceptorEventModel()
        {
            Component = "CashAcceptor";
        }

        public string AppID { get; set; }

        public string TransactionID { get; set; }

        /// <summary>
        /// Amount is a string and is logged exactly as given, with no parsing or formatting.
        /// </summary>
        public string Amount { get; set; }
    }

    /// <summary>
    /// Component keeps this default unless a subclass constructor replaces it. AccessCode,
    /// LocationID and RegisterID are overwritten by LoggerEvent from stored settings before
    /// writing.
    /// </summary>
    public class CommonEventModel
    {
        public string Event { get; set; }

        public string Component { get; set; } = "CommonEventModel";

        public string AccessCode { get; set; }

        public string LocationID { get; set; }

        public string RegisterID { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Version is set by LoggerEvent only for shell events.
        /// </summary>
        public string Version { get; set; }

        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }
    }

    public class RabbitMQEventModel : CommonEventModel
    {
        public RabbitMQEventModel()
        {
            Component = "RabbitMQ";
        }

        public string HostName { get; set; }

        public string Port { get; set; }

        public string VirtualHost { get; set; }
    }
}
