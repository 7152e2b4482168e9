/*
 * The states that GetStatusOfPrinter returns. Ok is the default value 0.
 */
namespace B2B.Shell.Printers.Models
{
    /// <summary>
    /// PrinterStatusCode
    /// </summary>
    public enum PrinterStatusCode
    {
        Ok,
        NotFound,
        OutOfPaper,
        Offline
    }
}
